/*
 * Loads a version-specific TeklaIO native library, packs four-part version numbers into one int,
 * reads install data from the Windows Uninstall registry key, and runs the online updater. The
 * library methods share static state: LoadVersionLibrary sets the handle and status,
 * GetLibraryStatus reads the status, and UnloadLibrary frees the module and clears the fields.
 * CheckForUpdate finds the updater folder through GetInstallLocation and starts the updater
 * silently with the application name. It waits through WaitForProcess, then decodes a positive
 * exit code with UnpackVersion into the version shown in a tray balloon.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

namespace TeklaIO {
    internal partial class Module1 {

        // The online updater's own entry under the Uninstall key, which holds its InstallLocation.
        const string UpdaterAppID = "OnlineUpdater";

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern int FreeLibrary(IntPtr hModule);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern IntPtr LoadLibrary(string lpFileName);

        // Loads TeklaIO<version>.dll beside the program for a version as GetChoosenVersion gives it ("2018i", "211").
        internal static int LoadVersionLibrary(string version) {
            // The version string is inserted as given, so "2018i" loads TeklaIO2018i.dll from the
            // startup folder; LoadLibrary returns a zero handle when the file is missing or cannot
            // be loaded.
            libraryHandle = LoadLibrary(Application.StartupPath + "\\TeklaIO" + version + ".dll");
            // Status is 1 when the module loaded and 0 otherwise, and the caller gets the same
            // value.
            libraryStatus = (libraryHandle != IntPtr.Zero) ? 1 : 0;
            return libraryStatus;
        }

        internal static int GetLibraryStatus() {
            return libraryStatus;
        }

        internal static void UnloadLibrary() {
            // Does nothing when no module is loaded, so a second call changes nothing; after a
            // free, the status of 0 makes GetLibraryStatus report the module as unloaded.
            if (libraryHandle != IntPtr.Zero) {
                FreeLibrary(libraryHandle);
                libraryHandle = IntPtr.Zero;
                libraryStatus = 0;
                pw = IntPtr.Zero;
                pv = IntPtr.Zero;
                pu = IntPtr.Zero;
            }
        }

        internal static int PackVersion(int major, int minor, int build, int revision) {
            return ((major << 2 | minor) << 14 | build) << 13 | revision;
        }

        internal static void UnpackVersion(int packed, ref int major, ref int minor, ref int build, ref int revision) {
            // The masks 536870911, 134217727 and 8191 are 2^29−1, 2^27−1 and 2^13−1 and strip each
            // field once it is read, so 805330948 decodes back to 1, 2, 3, 4. The shift is
            // arithmetic, so a negative packed value yields a negative major.
            major = packed >> 29;
            packed = packed & 536870911;
            minor = packed >> 27;
            packed = packed & 134217727;
            build = packed >> 13;
            revision = packed & 8191;
        }

        /// <summary>
        /// Returns 0 when all four parts fit the packed layout. Otherwise it returns -1 to -4 for
        /// the first of major, minor, build or revision that is too large; negative parts are not
        /// checked.
        /// </summary>
        internal static int ValidateVersion(int major, int minor, int build, int revision) {
            if (major >= 8) {
                return -1;
            }
            if (minor >= 4) {
                return -2;
            }
            if (build >= 16384) {
                return -3;
            }
            if (revision < 8192) {
                return 0;
            }
            return -4;
        }

        internal static int ValidateVersion(string VersionInfo) {
            string[] parts = VersionInfo.Split('.');
            int fourth = Convert.ToInt32(parts[3]);
            int third = Convert.ToInt32(parts[2]);
            int second = Convert.ToInt32(parts[1]);
            return ValidateVersion(Convert.ToInt32(parts[0]), second, third, fourth);
        }

        internal static string GetInstallLocation(string AppID) {
            string keyPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + AppID;
            // The 32-bit registry view is tried first and the 64-bit view only when the key is
            // absent there, so a 32-bit entry wins when both exist; a missing key, a missing value
            // or an empty value all yield "".
            RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            RegistryKey key = baseKey.OpenSubKey(keyPath);
            if (key == null) {
                baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                key = baseKey.OpenSubKey(keyPath);
                if (key == null) {
                    return "";
                }
            }
            object value = key.GetValue("InstallLocation");
            key.Close();
            if (value == null) {
                return "";
            }
            string location = value.ToString();
            if (location.Length == 0) {
                return "";
            }
            return location;
        }

        internal static string GetInstalledVersion(string AppID) {
            string keyPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + AppID;
            RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            RegistryKey key = baseKey.OpenSubKey(keyPath);
            if (key == null) {
                baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                key = baseKey.OpenSubKey(keyPath);
                if (key == null) {
                    return "";
                }
            }
            // DisplayVersion is read the same way as InstallLocation, with the same 32-bit-first
            // lookup and "" for any missing data.
            object value = key.GetValue("DisplayVersion");
            key.Close();
            if (value == null) {
                return "";
            }
            string version = value.ToString();
            if (version.Length == 0) {
                return "";
            }
            return version;
        }

        internal static bool IsProcessRunning(string AppName) {
            foreach (Process process in Process.GetProcesses()) {
                // This is a case-sensitive prefix match, so any process whose name begins with
                // AppName counts as running.
                if (process.ProcessName.StartsWith(AppName)) {
                    return true;
                }
            }
            return false;
        }

        internal static int WaitForProcess(Process p, int Timeout_ms) {
            // WaitForInputIdle blocks until the process's message loop is idle and throws for a
            // process without a graphical interface.
            p.WaitForInputIdle();
            p.WaitForExit(Timeout_ms);
            if (!p.HasExited) {
                // A process still running after the timeout is asked to close its main window if
                // it responds, or killed if not. Either way the result is -1, and a close request
                // does not ensure that it ends.
                if (p.Responding) {
                    p.CloseMainWindow();
                } else {
                    p.Kill();
                }
                return -1;
            }
            return 0;
        }

        internal static void LaunchUpdater(object sender, EventArgs e) {
            // The updater is started only when no matching process runs. The location is joined to
            // the file name without a separator, so InstallLocation must end with a backslash.
            if (!IsProcessRunning("OnlineUpdater")) {
                string installDir = GetInstallLocation(UpdaterAppID);
                if (File.Exists(installDir + "OnlineUpdater.exe")) {
                    Process.Start(installDir + "OnlineUpdater.exe");
                }
            }
        }

        internal static void HideNotifyIcon(object sender, EventArgs e) {
            // The icon is hidden only when the sender is a NotifyIcon; any other sender is
            // ignored.
            NotifyIcon icon = sender as NotifyIcon;
            if (icon != null) {
                icon.Visible = false;
            }
        }

        internal static void CheckForUpdate(NotifyIcon notifyIcon1, string AppName) {
            string installDir = GetInstallLocation(UpdaterAppID);
            if (string.IsNullOrEmpty(installDir)) {
                MessageBox.Show("Online Update tool is not installed!", "Warning", MessageBoxButtons.OK);
                return;
            }

            string updaterPath = installDir + "OnlineUpdater.exe";
            if (!File.Exists(updaterPath)) {
                MessageBox.Show("Online Update tool executable can not be found!", "Warning", MessageBoxButtons.OK);
                return;
            }

            // The updater gets "/SILENT" and the application name and 30000 ms to finish; a null
            // process or a timeout shows the start warning.
            Process process = Process.Start(updaterPath, "/SILENT " + AppName);
            if (process == null || WaitForProcess(process, 30000) != 0) {
                MessageBox.Show("Online Update tool can not be started!", "Warning", MessageBoxButtons.OK);
                return;
            }

            int exitCode = process.ExitCode;
            if (exitCode > 0) {
                int major = 0, minor = 0, build = 0, revision = 0;
                UnpackVersion(exitCode, ref major, ref minor, ref build, ref revision);
                string version = major.ToString() + "." + minor.ToString() + "." + build.ToString() + "." + revision.ToString();
                if (notifyIcon1 != null) {
                    // The icon is made visible before the balloon is requested for 20000 ms so
                    // that the balloon can appear.
                    notifyIcon1.Visible = true;
                    notifyIcon1.Text = "Online Updater for TeklaIO";
                    notifyIcon1.ShowBalloonTip(20000, "New update available!", "\nClick to install:\nTeklaIO v" + version, ToolTipIcon.Info);
                }
            } else if (exitCode == 0) {
                MessageBox.Show("There is no new update!", "Info", MessageBoxButtons.OK);
            } else {
                MessageBox.Show("Check new update failed with " + exitCode.ToString(), "Warning", MessageBoxButtons.OK);
            }
        }
    }
}
