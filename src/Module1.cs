using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Net;
using Microsoft.Win32;

static class Module1
{
    // The update server's address; the environment variable UPDATE_SERVER points a run at another one.
    static string UpdateServer
    {
        get { return Environment.GetEnvironmentVariable("UPDATE_SERVER") ?? "ftp://update-server.example:21/"; }
    }

    // The update server's account, from UPDATE_USER and UPDATE_PASSWORD; the account written here when they are not set.
    static NetworkCredential UpdateCredentials
    {
        get { return new NetworkCredential(Environment.GetEnvironmentVariable("UPDATE_USER") ?? "<FTP_USER>", Environment.GetEnvironmentVariable("UPDATE_PASSWORD") ?? "<FTP_PASSWORD>"); }
    }

    // The online updater's own entry under the Uninstall key, which holds its InstallLocation.
    const string UpdaterAppID = "OnlineUpdater";

    internal static string GetLatestVersion(string BeforeVersion, string AfterVersion, bool Silent)
    {
        string ReturnValue = "";
        FtpWebRequest Request = (FtpWebRequest)WebRequest.Create(UpdateServer);
        Request.Method = "LIST";
        Request.Credentials = UpdateCredentials;
        Request.KeepAlive = true;
        FtpWebResponse Response = null;
        try
        {
            Response = (FtpWebResponse)Request.GetResponse();

            StreamReader Reader = new StreamReader(Response.GetResponseStream());
            List<string> Files = new List<string>();

            while (!Reader.EndOfStream)
            {
                string data = Reader.ReadLine();

                int VersionPos = data.LastIndexOf(BeforeVersion);
                if (!string.IsNullOrEmpty(data) && VersionPos > -1)
                {
                    VersionPos += BeforeVersion.Length;

                    int EndPos = data.LastIndexOf(AfterVersion);
                    if (EndPos > -1)
                    {
                        Files.Add(data.Substring(VersionPos, EndPos - VersionPos));
                    }
                }
            }
            Files.Sort(CompareVersions);
            Reader.Close();
            if (Files.Count > 0)
            {
                ReturnValue = Files[Files.Count - 1];
            }
        }

        catch (Exception e)
        {
            if (!Silent)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK);
            }
        }
        if (Response != null)
        {
            Response.Close();
        }
        return ReturnValue;
    }

    internal static long GetRemoteFileSize(string FileName)
    {
        long ReturnValue = -1;
        FtpWebRequest Request = (FtpWebRequest)WebRequest.Create(UpdateServer + FileName);
        Request.Method = "SIZE";
        Request.Credentials = UpdateCredentials;
        Request.KeepAlive = true;
        FtpWebResponse Response = null;
        try
        {
            Response = (FtpWebResponse)Request.GetResponse();
            ReturnValue = Response.ContentLength;
            Response.Close();
            return ReturnValue;
        }
        catch (Exception e)
        {
            MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK);
        }
        if (Response != null)
        {
            Response.Close();
        }
        return -1;
    }

    internal static int PackVersion(int int1, int int2, int int3, int int4)
    {
        return ((((int1 << 2 | int2) << 14 | int3) << 13) | int4);
    }

    internal static void UnpackVersion(int res, ref int int1, ref int int2, ref int int3, ref int int4)
    {
        int1 = res >> 29;
        res = res & 536870911;
        int2 = res >> 27;
        res = res & 134217727;
        int3 = res >> 13;
        int4 = res & 8191;
    }

    internal static int CheckVersion(int int1, int int2, int int3, int int4)
    {
        if (int1 >= 8)
        {
            return -1;
        }

        if (int2 >= 4)
        {
            return -2;
        }

        if (int3 >= 16384)
        {
            return -3;
        }

        return (int4 >= 8192) ? -4 : 0;
    }

    internal static int CheckVersion(string VersionInfo)
    {
        string[] vKomponenten = VersionInfo.Split('.');

        int result;

        int int4 = Convert.ToInt32(vKomponenten[3]);
        int int3 = Convert.ToInt32(vKomponenten[2]);
        int int2 = Convert.ToInt32(vKomponenten[1]);
        int int1 = Convert.ToInt32(vKomponenten[0]);

        if (int1 >= 8)
        {
            result = -1;
        }
        else if (int2 >= 4)
        {
            result = -2;
        }
        else if (int3 >= 16384)
        {
            result = -3;
        }
        else
        {
            result = int4 >= 8192 ? -4 : 0;
        }
        return result;
    }

    internal static string GetInstallLocation(string AppID)
    {
        RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
        RegistryKey regKey = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + AppID);
        if (regKey == null)
        {
            hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            regKey = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + AppID);
            if (regKey == null)
            {
                return "";
            }
        }

        object myObject = regKey.GetValue("InstallLocation");
        regKey.Close();
        if (myObject == null)
        {
            return "";
        }

        string uninstString = myObject.ToString();
        if (uninstString.Length == 0)
        {
            return "";
        }
        return uninstString;
    }

    internal static string GetDisplayVersion(string AppID)
    {
        RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
        RegistryKey regKey = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + AppID);
        if (regKey == null)
        {
            hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            regKey = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + AppID);
            if (regKey == null)
            {
                return "";
            }
        }

        object myObject = regKey.GetValue("DisplayVersion");
        regKey.Close();
        if (myObject == null)
        {
            return "";
        }

        string uninstString = myObject.ToString();
        if (uninstString.Length == 0)
        {
            return "";
        }
        return uninstString;
    }

    internal static bool IsProcessRunning(string AppName)
    {
        Process[] Pros = Process.GetProcesses();
        for (int num = 0; num < Pros.Length; num++)
        {
            if (Pros[num].ProcessName.StartsWith(AppName))
            {
                return true;
            }
        }
        return false;
    }

    internal static int WaitForProcess(Process p, int Timeout_ms)
    {
        p.WaitForInputIdle();
        p.WaitForExit(Timeout_ms);
        if (!p.HasExited)
        {
            if (p.Responding)
            {
                p.CloseMainWindow();
            }
            else
            {
                p.Kill();
            }
            return -1;
        }
        return 0;
    }

    internal static void OnBalloonTipClicked(object sender, EventArgs e)
    {
        if (!IsProcessRunning("OnlineUpdater"))
        {
            string FullPath = GetInstallLocation(UpdaterAppID);
            if (File.Exists(FullPath + "OnlineUpdater.exe"))
            {
                Process.Start(FullPath + "OnlineUpdater.exe");
            }
        }
    }

    internal static void OnBalloonTipClosed(object sender, EventArgs e)
    {
        NotifyIcon notifyIcon = sender as NotifyIcon;
        if (notifyIcon != null)
        {
            notifyIcon.Visible = false;
        }
    }

    internal static void CheckForUpdate(NotifyIcon notifyIcon1, string AppName)
    {
        string FullPath = GetInstallLocation(UpdaterAppID);
        if (!string.IsNullOrEmpty(FullPath))
        {
            string commandLine = FullPath + "OnlineUpdater.exe";
            if (!File.Exists(commandLine))
            {
                MessageBox.Show("Online Update tool executable can not be found!", "Warning", MessageBoxButtons.OK);
            }
            else
            {
                Process process = Process.Start(commandLine, "/SILENT " + AppName);
                if (process != null && WaitForProcess(process, 30000) == 0)
                {
                    int exitCode = process.ExitCode;
                    if (exitCode > 0)
                    {
                        int[] array = new int[4];
                        UnpackVersion(exitCode, ref array[0], ref array[1], ref array[2], ref array[3]);
                        string str = string.Join(".", array);
                        if (notifyIcon1 != null)
                        {
                            notifyIcon1.Visible = true;
                            notifyIcon1.Text = "Online Updater for Online Updater";
                            notifyIcon1.ShowBalloonTip(20000, "New update available!", "\nClick to install:\nOnline Updater v" + str, ToolTipIcon.Info);
                        }
                    }
                    else if (exitCode == 0)
                    {
                        MessageBox.Show("There is no new update!", "Info", MessageBoxButtons.OK);
                    }
                    else
                    {
                        MessageBox.Show("Check new update failed with " + exitCode.ToString(), "Warning", MessageBoxButtons.OK);
                    }
                }
                else
                {
                    MessageBox.Show("Online Update tool can not be started!", "Warning", MessageBoxButtons.OK);
                }
            }
        }
        else
        {
            MessageBox.Show("Online Update tool is not installed!", "Warning", MessageBoxButtons.OK);
        }
    }

    internal static void SetDataToItem(List<string> data, ListViewItem item)
    {
        item.SubItems.Clear();
        item.Text = data[0];
        item.SubItems.Add(data[2]);
        item.SubItems.Add(data[3]);
        item.SubItems.Add(data[4]);
        item.SubItems.Add(data[5]);
    }

    internal static int CompareVersions(string Version1, string Version2)
    {
        string[] vKomponenten = Version1.Split('.');
        string[] vKomponenten2 = Version2.Split('.');

        int int1 = Convert.ToInt32(vKomponenten[0]).CompareTo(Convert.ToInt32(vKomponenten2[0]));
        int int2 = Convert.ToInt32(vKomponenten[1]).CompareTo(Convert.ToInt32(vKomponenten2[1]));
        int int3 = Convert.ToInt32(vKomponenten[2]).CompareTo(Convert.ToInt32(vKomponenten2[2]));
        int int4 = Convert.ToInt32(vKomponenten[3]).CompareTo(Convert.ToInt32(vKomponenten2[3]));

        if (int1 > 0)
        {
            return 1;
        }
        if (int1 == 0)
        {
            if (int2 > 0)
            {
                return 1;
            }
            if (int2 == 0)
            {
                if (int3 > 0)
                {
                    return 1;
                }
                if (int3 == 0)
                {
                    if (int4 > 0)
                    {
                        return 1;
                    }
                    if (int4 == 0)
                    {
                        return 0;
                    }
                }
            }
        }
        return -1;
    }
}
