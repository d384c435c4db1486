/*
 * Helpers for an online-update flow: they list the files on an FTP update server and pick the
 * highest four-part version found in their names, ask the server for a file's size, and read
 * install data under the registry's Uninstall key. CheckForUpdate ties several together: it finds
 * the updater's folder with GetInstallLocation, runs it silently, waits with WaitForProcess and
 * decodes a version from its exit code with UnpackVersion before showing a balloon tip.
 * PackVersion, UnpackVersion and both CheckVersion overloads share one layout: major in 3 bits,
 * minor in 2, build in 14, revision in 13. CompareVersions orders version strings and is
 * GetLatestVersion's sort.
 */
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
        // GetRemoteFileSize appends a file name straight onto this address, so it has to end with
        // a slash.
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

                    // If AfterVersion's last match comes before the version start, Substring
                    // throws and the whole call returns an empty string.
                    int EndPos = data.LastIndexOf(AfterVersion);
                    if (EndPos > -1)
                    {
                        Files.Add(data.Substring(VersionPos, EndPos - VersionPos));
                    }
                }
            }
            // Sorts ascending with CompareVersions. A matched piece that is not four numeric parts
            // makes the sort throw, which lands in the catch below.
            Files.Sort(CompareVersions);
            Reader.Close();
            if (Files.Count > 0)
            {
                // After the ascending sort, the last entry is the highest version.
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

    /// <summary>
    /// Sends the FTP SIZE command and returns the reported length, or -1 after showing the error.
    /// Unlike GetLatestVersion, it has no silent mode.
    /// </summary>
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

    internal static int PackVersion(int major, int minor, int build, int revision)
    {
        return ((((major << 2 | minor) << 14 | build) << 13) | revision);
    }

    internal static void UnpackVersion(int packed, ref int major, ref int minor, ref int build, ref int revision)
    {
        // Masks 536870911 (2^29−1) and 134217727 (2^27−1) strip the fields already read. Unpacking
        // 805330948 gives 1, 2, 3 and 4 back.
        major = packed >> 29;
        packed = packed & 536870911;
        minor = packed >> 27;
        packed = packed & 134217727;
        build = packed >> 13;
        revision = packed & 8191;
    }

    /// <summary>
    /// Returns 0 when every field fits its PackVersion width. Otherwise it returns a negative code
    /// naming the first field that is too large: -1 major, -2 minor, -3 build, -4 revision.
    /// </summary>
    internal static int CheckVersion(int major, int minor, int build, int revision)
    {
        if (major >= 8)
        {
            return -1;
        }

        if (minor >= 4)
        {
            return -2;
        }

        if (build >= 16384)
        {
            return -3;
        }

        return (revision >= 8192) ? -4 : 0;
    }

    internal static int CheckVersion(string VersionInfo)
    {
        // Needs at least four dot-separated numeric parts. Fewer parts throw an index error, and
        // non-numbers throw a FormatException.
        string[] vKomponenten = VersionInfo.Split('.');

        int result;

        int revision = Convert.ToInt32(vKomponenten[3]);
        int build = Convert.ToInt32(vKomponenten[2]);
        int minor = Convert.ToInt32(vKomponenten[1]);
        int major = Convert.ToInt32(vKomponenten[0]);

        if (major >= 8)
        {
            result = -1;
        }
        else if (minor >= 4)
        {
            result = -2;
        }
        else if (build >= 16384)
        {
            result = -3;
        }
        else
        {
            result = revision >= 8192 ? -4 : 0;
        }
        return result;
    }

    /// <summary>
    /// Looks in the 32-bit registry view first and then in the 64-bit view. It returns an empty
    /// string when the key, the value or its text is missing. Callers append "OnlineUpdater.exe"
    /// directly, so the stored path must end with a separator.
    /// </summary>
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

        object value = regKey.GetValue("InstallLocation");
        regKey.Close();
        if (value == null)
        {
            return "";
        }

        string location = value.ToString();
        if (location.Length == 0)
        {
            return "";
        }
        return location;
    }

    /// <summary>
    /// Same lookup order as GetInstallLocation, reading DisplayVersion instead.
    /// </summary>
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

        object value = regKey.GetValue("DisplayVersion");
        regKey.Close();
        if (value == null)
        {
            return "";
        }

        string version = value.ToString();
        if (version.Length == 0)
        {
            return "";
        }
        return version;
    }

    internal static bool IsProcessRunning(string AppName)
    {
        Process[] processes = Process.GetProcesses();
        for (int i = 0; i < processes.Length; i++)
        {
            // This is a case-sensitive prefix test, so any process whose name starts with AppName
            // counts as running.
            if (processes[i].ProcessName.StartsWith(AppName))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Waits for the process to become idle for input, then up to Timeout_ms for it to exit. It
    /// returns 0 if the process exited. Otherwise it asks the process to close, or kills it if it
    /// is unresponsive, and returns -1 without waiting further.
    /// </summary>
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
        // Avoids starting a second updater while one is already running.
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
                // A timeout from WaitForProcess is reported the same way as a failed start.
                if (process != null && WaitForProcess(process, 30000) == 0)
                {
                    int exitCode = process.ExitCode;
                    if (exitCode > 0)
                    {
                        int[] parts = new int[4];
                        UnpackVersion(exitCode, ref parts[0], ref parts[1], ref parts[2], ref parts[3]);
                        string version = string.Join(".", parts);
                        if (notifyIcon1 != null)
                        {
                            notifyIcon1.Visible = true;
                            notifyIcon1.Text = "Online Updater for Online Updater";
                            notifyIcon1.ShowBalloonTip(20000, "New update available!", "\nClick to install:\nOnline Updater v" + version, ToolTipIcon.Info);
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

    /// <summary>
    /// Needs at least six entries. data[0] becomes the item text, data[2] to data[5] become
    /// subitems, and data[1] is not shown.
    /// </summary>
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

        int majorOrder = Convert.ToInt32(vKomponenten[0]).CompareTo(Convert.ToInt32(vKomponenten2[0]));
        int minorOrder = Convert.ToInt32(vKomponenten[1]).CompareTo(Convert.ToInt32(vKomponenten2[1]));
        int buildOrder = Convert.ToInt32(vKomponenten[2]).CompareTo(Convert.ToInt32(vKomponenten2[2]));
        int revisionOrder = Convert.ToInt32(vKomponenten[3]).CompareTo(Convert.ToInt32(vKomponenten2[3]));

        if (majorOrder > 0)
        {
            return 1;
        }
        if (majorOrder == 0)
        {
            if (minorOrder > 0)
            {
                return 1;
            }
            if (minorOrder == 0)
            {
                if (buildOrder > 0)
                {
                    return 1;
                }
                if (buildOrder == 0)
                {
                    if (revisionOrder > 0)
                    {
                        return 1;
                    }
                    if (revisionOrder == 0)
                    {
                        return 0;
                    }
                }
            }
        }
        // Reached whenever the first differing field of Version1 is lower.
        return -1;
    }
}
