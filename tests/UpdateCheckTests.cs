/*
 * Tests the update check against an OnlineUpdater.exe compiled with mcs from OnlineUpdater.cs into
 * a temporary install folder, which InstalledUpdater registers in the registry together with a
 * TeklaIO entry at version 0.0.0.5. With that fixture, CheckForUpdate is expected to show the
 * notify icon when the updates folder holds a newer TeklaIO file and an info message box when it
 * does not, and to warn when the registered location or the executable is missing. The balloon
 * handlers are checked through the log line the updater appends when started without arguments.
 * The fixture is shared by the whole class, so each test restores what it changes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace TeklaIO.Tests
{
    // Builds stubs/OnlineUpdater.cs into an install folder and registers it as installed, with TeklaIO at 0.0.0.5.
    public sealed class InstalledUpdater : IDisposable
    {
        public const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        public const string Updater = Uninstall + "OnlineUpdater";
        /// <summary>
        /// The trailing slash lets later code append "updates" or file names directly to form
        /// paths.
        /// </summary>
        public readonly string Location = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + "/";

        public InstalledUpdater()
        {
            Directory.CreateDirectory(Location + "updates");
            // UseShellExecute false starts mcs itself; the source path comes from
            // UpdateServer.Stub, and waiting for exit ensures the executable exists before any
            // test runs.
            using (Process mcs = Process.Start(new ProcessStartInfo("mcs", "-nologo -out:\"" + Location + "OnlineUpdater.exe\" \"" + UpdateServer.Stub("OnlineUpdater.cs") + "\"") { UseShellExecute = false }))
            {
                mcs.WaitForExit();
            }
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Updater))
            {
                key.SetValue("InstallLocation", Location);
            }
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Uninstall + "TeklaIO"))
            {
                key.SetValue("DisplayVersion", "0.0.0.5");
            }
        }

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(Updater, false);
            Registry.LocalMachine.DeleteSubKeyTree(Uninstall + "TeklaIO", false);
            // Deleting the folder recursively also removes the compiled updater, its log and any
            // leftover update files.
            Directory.Delete(Location, true);
        }
    }

    public class UpdateCheckTests : IClassFixture<InstalledUpdater>
    {
        readonly InstalledUpdater updater;

        // Each CheckForUpdate with the text its icon shows.
        static readonly Tuple<Action<NotifyIcon, string>, string>[] Checks = {
            Tuple.Create<Action<NotifyIcon, string>, string>(global::Module1.CheckForUpdate, "Online Updater for Online Updater"),
            Tuple.Create<Action<NotifyIcon, string>, string>(TeklaIO.Module1.CheckForUpdate, "Online Updater for TeklaIO"),
        };

        /// <summary>
        /// xUnit passes in the one InstalledUpdater shared by all tests of this class.
        /// </summary>
        public UpdateCheckTests(InstalledUpdater updater)
        {
            this.updater = updater;
        }

        [Fact]
        public void ANewerUpdateShowsTheIconAndNoneSaysSo()
        {
            string current = updater.Location + "updates/TeklaIO_0.0.0.5.exe", newer = updater.Location + "updates/TeklaIO_0.0.0.7.exe";
            File.WriteAllText(current, "");
            try
            {
                foreach (var check in Checks)
                {
                    using (NotifyIcon icon = new NotifyIcon())
                    {
                        Assert.Equal(new[] { "Info: There is no new update!" }, MessageBoxes.Closing(() => check.Item1(icon, "TeklaIO")));
                        Assert.False(icon.Visible);

                        File.WriteAllText(newer, "");
                        Assert.Empty(MessageBoxes.Closing(() => check.Item1(icon, "TeklaIO")));
                        Assert.True(icon.Visible);
                        Assert.Equal(check.Item2, icon.Text);
                        // Removing the newer file makes the next check in the loop start again
                        // from the no-update case.
                        File.Delete(newer);
                    }
                }
            }
            finally
            {
                File.Delete(current);
                File.Delete(newer);
            }
        }

        [Fact]
        public void AMissingUpdaterIsReported()
        {
            try
            {
                foreach (var check in Checks)
                {
                    using (RegistryKey key = Registry.LocalMachine.CreateSubKey(InstalledUpdater.Updater))
                    {
                        // Without InstallLocation the check must warn that the tool is not
                        // installed; a null icon is passed since neither warning should touch it.
                        key.DeleteValue("InstallLocation");
                        Assert.Equal(new[] { "Warning: Online Update tool is not installed!" }, MessageBoxes.Closing(() => check.Item1(null, "TeklaIO")));
                        // The updates folder holds no OnlineUpdater.exe, so a location pointing
                        // there must give the missing-executable warning.
                        key.SetValue("InstallLocation", updater.Location + "updates/");
                        Assert.Equal(new[] { "Warning: Online Update tool executable can not be found!" }, MessageBoxes.Closing(() => check.Item1(null, "TeklaIO")));
                    }
                }
            }
            finally
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(InstalledUpdater.Updater))
                {
                    // Restores the location the fixture set, so later tests find the updater
                    // again.
                    key.SetValue("InstallLocation", updater.Location);
                }
            }
        }

        [Fact]
        public void BalloonHandlersStartTheUpdaterOrHideTheIcon()
        {
            string log = updater.Location + "OnlineUpdater.log";
            // Started without arguments, the updater appends one line to its log; the handlers
            // return before that, so the loop polls up to 100 times at 100 ms until the log has
            // i+1 lines.
            EventHandler[] launches = { global::Module1.OnBalloonTipClicked, TeklaIO.Module1.LaunchUpdater };
            for (int i = 0; i < launches.Length; i++)
            {
                launches[i](null, EventArgs.Empty);
                for (int tries = 0; tries < 100 && (!File.Exists(log) || File.ReadAllLines(log).Length <= i); tries++)
                {
                    Thread.Sleep(100);
                }
                Assert.Equal(Enumerable.Repeat("OnlineUpdater started", i + 1), File.ReadAllLines(log));
            }

            EventHandler[] hides = { global::Module1.OnBalloonTipClosed, TeklaIO.Module1.HideNotifyIcon };
            foreach (EventHandler hide in hides)
            {
                // Each hide handler gets a visible icon as its sender and must leave it hidden.
                using (NotifyIcon icon = new NotifyIcon { Visible = true })
                {
                    hide(icon, EventArgs.Empty);
                    Assert.False(icon.Visible);
                }
            }
        }
    }
}
