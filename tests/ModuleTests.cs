/*
 * Checks that the global Module1 and TeklaIO.Module1 give the expected results for their shared
 * helpers: packing and validating four-part versions, comparing version strings, reading uninstall
 * registry entries, finding and waiting on processes, loading a version library and filling a list
 * item. Several tests call the same helper on both classes with the same inputs, so the two must
 * agree. The registry test uses the uninstall path that InstalledUpdater defines, and it deletes
 * the keys it creates in a finally block so later tests start without them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace TeklaIO.Tests
{
    public class ModuleTests
    {
        /// <summary>
        /// Taken from InstalledUpdater so both test classes use the same uninstall path; it ends in
        /// a backslash, so appending a name gives a subkey.
        /// </summary>
        const string Uninstall = InstalledUpdater.Uninstall;

        [Fact]
        public void PackedVersionsUnpackToTheirParts()
        {
            int a = 0, b = 0, c = 0, d = 0;
            Assert.Equal(7, global::Module1.PackVersion(0, 0, 0, 7));
            global::Module1.UnpackVersion(global::Module1.PackVersion(3, 2, 16383, 8191), ref a, ref b, ref c, ref d);
            Assert.Equal(new[] { 3, 2, 16383, 8191 }, new[] { a, b, c, d });

            // The namespaced class is held to the same round trip, here with a small value in
            // every field.
            Assert.Equal(7, TeklaIO.Module1.PackVersion(0, 0, 0, 7));
            TeklaIO.Module1.UnpackVersion(TeklaIO.Module1.PackVersion(1, 3, 5, 9), ref a, ref b, ref c, ref d);
            Assert.Equal(new[] { 1, 3, 5, 9 }, new[] { a, b, c, d });
        }

        [Fact]
        public void VersionChecksNameThePartThatDoesNotFit()
        {
            // Each case gives a version and the result both checkers must return: 0 when every
            // part fits, and -1, -2, -3 or -4 when the major, minor, build or revision part is too
            // large; 7.3.16383.8191 is accepted, and each failing case has one part past that
            // range.
            var cases = new[] {
                new { Version = "7.3.16383.8191", Result = 0 }, new { Version = "8.0.0.0", Result = -1 },
                new { Version = "1.4.0.0", Result = -2 }, new { Version = "1.2.16384.0", Result = -3 },
                new { Version = "1.2.3.8192", Result = -4 },
            };
            foreach (var c in cases)
            {
                // The same case is also fed as four integers, so the string and the integer
                // overloads must give the same result.
                int[] parts = c.Version.Split('.').Select(int.Parse).ToArray();
                Assert.Equal(c.Result, global::Module1.CheckVersion(c.Version));
                Assert.Equal(c.Result, global::Module1.CheckVersion(parts[0], parts[1], parts[2], parts[3]));
                Assert.Equal(c.Result, TeklaIO.Module1.ValidateVersion(c.Version));
                Assert.Equal(c.Result, TeklaIO.Module1.ValidateVersion(parts[0], parts[1], parts[2], parts[3]));
            }
        }

        [Fact]
        public void CompareVersionsOrdersByEachPartAsANumber()
        {
            Assert.Equal(1, global::Module1.CompareVersions("1.2.0.10", "1.2.0.9"));
            Assert.Equal(-1, global::Module1.CompareVersions("1.2.0.3", "1.2.1.0"));
            Assert.Equal(0, global::Module1.CompareVersions("1.2.0.3", "1.2.0.3"));
            Assert.Equal(1, global::Module1.CompareVersions("2.0.0.0", "1.9.0.9"));
            Assert.Equal(1, global::Module1.CompareVersions("1.3.0.0", "1.2.0.9"));
            Assert.Equal(1, global::Module1.CompareVersions("1.2.0.4", "1.2.0.3"));
            Assert.Equal(-1, global::Module1.CompareVersions("1.2.0.3", "1.2.0.4"));
            Assert.Equal(-1, global::Module1.CompareVersions("1.2.0.3", "1.3.0.0"));
        }

        [Fact]
        public void UninstallEntriesAreReadOrEmpty()
        {
            // Each reader takes an uninstall subkey name and returns one string value from it, so
            // all four can be run over the same keys.
            var readers = new List<Func<string, string>> {
                global::Module1.GetInstallLocation, global::Module1.GetDisplayVersion,
                TeklaIO.Module1.GetInstallLocation, TeklaIO.Module1.GetInstalledVersion,
            };
            try
            {
                // Full is written through the 64-bit registry view and gets both values the
                // readers look for.
                using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).CreateSubKey(Uninstall + "Full"))
                {
                    key.SetValue("InstallLocation", "/opt/app/");
                    key.SetValue("DisplayVersion", "1.2.3.4");
                }
                // Empty has a blank InstallLocation and no DisplayVersion at all, so every reader
                // must return "" for it, just as for the Missing key that is never created.
                using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(Uninstall + "Empty"))
                {
                    key.SetValue("InstallLocation", "");
                }
                // The expected values follow the order of the readers list: location, version,
                // location, version.
                Assert.Equal(new[] { "/opt/app/", "1.2.3.4", "/opt/app/", "1.2.3.4" }, readers.Select(read => read("Full")));
                Assert.All(readers, read => Assert.Equal("", read("Empty")));
                Assert.All(readers, read => Assert.Equal("", read("Missing")));
            }
            finally
            {
                // With false, DeleteSubKeyTree does not throw for a key that does not exist, so
                // cleanup also runs when setup stopped early.
                Registry.LocalMachine.DeleteSubKeyTree(Uninstall + "Full", false);
                Registry.LocalMachine.DeleteSubKeyTree(Uninstall + "Empty", false);
            }
        }

        [Fact]
        public void RunningProcessesAreFoundByName()
        {
            // A 30-second sleep keeps a process named sleep alive during both lookups; it is
            // killed and awaited before its handle is disposed.
            using (Process sleeper = Process.Start("sleep", "30"))
            {
                Assert.True(global::Module1.IsProcessRunning("sleep"));
                Assert.True(TeklaIO.Module1.IsProcessRunning("sleep"));
                sleeper.Kill();
                sleeper.WaitForExit();
            }
            Assert.False(global::Module1.IsProcessRunning("NoSuchProcess"));
            Assert.False(TeklaIO.Module1.IsProcessRunning("NoSuchProcess"));
        }

        [Fact]
        public void WaitForProcessEndsAProcessThatOutlivesTheTimeout()
        {
            // Both helpers take a process and a timeout in milliseconds and return an int status.
            var waits = new List<Func<Process, int, int>> { global::Module1.WaitForProcess, TeklaIO.Module1.WaitForProcess };
            foreach (var wait in waits)
            {
                using (Process quick = Process.Start("sleep", "1"))
                {
                    // A one-second sleep ends well within 10000 ms, so the result is 0.
                    Assert.Equal(0, wait(quick, 10000));
                }
                using (Process slow = Process.Start("sleep", "30"))
                {
                    // A 30-second sleep outlives the 200 ms timeout, so the result is -1, and the
                    // process must then end within 5 seconds, which shows the helper ended it
                    // instead of leaving it running.
                    Assert.Equal(-1, wait(slow, 200));
                    Assert.True(slow.WaitForExit(5000));
                }
            }
        }

        [Fact]
        public void AVersionLibraryIsLoadedUntilUnloaded()
        {
            // gcc builds an empty shared library from /dev/null and names it TeklaIO2018i.dll in
            // the startup folder, the name LoadVersionLibrary("2018i") is expected to open.
            string library = Path.Combine(Application.StartupPath, "TeklaIO2018i.dll");
            using (Process gcc = Process.Start("gcc", "-shared -o \"" + library + "\" -x c /dev/null"))
            {
                gcc.WaitForExit();
            }
            try
            {
                // /proc/self/maps lists the files mapped into this process, so the path appearing
                // there after loading and vanishing after UnloadLibrary shows the library is
                // really loaded and released.
                Assert.Equal(1, TeklaIO.Module1.LoadVersionLibrary("2018i"));
                Assert.Equal(1, TeklaIO.Module1.GetLibraryStatus());
                Assert.Contains(library, File.ReadAllText("/proc/self/maps"));
                TeklaIO.Module1.UnloadLibrary();
                Assert.Equal(0, TeklaIO.Module1.GetLibraryStatus());
                Assert.DoesNotContain(library, File.ReadAllText("/proc/self/maps"));
                // A version with no library file gives 0.
                Assert.Equal(0, TeklaIO.Module1.LoadVersionLibrary("2099"));
            }
            finally
            {
                File.Delete(library);
            }
        }

        [Fact]
        public void SetDataToItemShowsTheNameAndColumnsTwoToFive()
        {
            // The item starts with three subitems; afterwards it must hold exactly the first entry
            // and entries 2 to 5, with the old subitems gone and the second entry left out.
            ListViewItem item = new ListViewItem(new[] { "old", "a", "b" });
            global::Module1.SetDataToItem(new List<string> { "name", "skipped", "2", "3", "4", "5" }, item);
            Assert.Equal(new[] { "name", "2", "3", "4", "5" }, item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
        }
    }
}
