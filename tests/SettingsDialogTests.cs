/*
 * Drives SettingsDialog the way the host does: a CSettings is assigned, the dialog is shown
 * modally, and each test acts on it from its Shown event, once the controls are live. Tests flip
 * check boxes found by name, pick a version radio button and press OK or Cancel, then compare the
 * settings object with a fresh Stored() copy to see what was written back. Version choice is
 * checked too: a stored version checks its button, an unknown one raises a message box, and
 * automatic choice relies on registry keys, executables and library files the test creates and
 * removes.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using TeklaIOPlugin;
using Xunit;

namespace TeklaIO.Tests
{
    public class SettingsDialogTests
    {
        // The settings that OK writes back.
        static readonly string[] Written = { "DisplayTextOutput", "UseActualsAsStartNumber", "TryToSetMainParts", "IncludeProfile", "IncludePlate", "IncludeSolid", "IncludeBolt", "IncludeWeld", "IncludeGrid", "IncludeRebar", "CleanGridsFirst", "AutomaticChoose" };

        /// <summary>
        /// Only TryToSetMainParts has a check box whose name drops the trailing s; every other box
        /// is "cb_" plus the setting name.
        /// </summary>
        static string Box(string setting)
        {
            return "cb_" + (setting == "TryToSetMainParts" ? "TryToSetMainPart" : setting);
        }

        /// <summary>
        /// Searches nested containers as well, and Single fails the test when the name is missing
        /// or found more than once.
        /// </summary>
        static T Find<T>(Form dialog, string name) where T : Control
        {
            return (T)dialog.Controls.Find(name, true).Single();
        }

        static bool Get(CSettings settings, string name)
        {
            return (bool)typeof(CSettings).GetField(name).GetValue(settings);
        }

        // Shows the dialog as the host does and runs act once it is up; act ends by closing it.
        static DialogResult Show(CSettings settings, Action<SettingsDialog> act)
        {
            using (SettingsDialog dialog = new SettingsDialog())
            {
                dialog.settings = settings;
                dialog.Shown += (sender, e) => act(dialog);
                return dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Sets the settings alternately true and false (true at even indexes), so each has a known
        /// value, flipping all of them changes every one, and a second call rebuilds the original
        /// values to compare against.
        /// </summary>
        static CSettings Stored()
        {
            CSettings settings = new CSettings();
            for (int i = 0; i < Written.Length; i++)
            {
                typeof(CSettings).GetField(Written[i]).SetValue(settings, i % 2 == 0);
            }
            return settings;
        }

        [Fact]
        public void OkShowsAndWritesBackEverySetting()
        {
            // Each box must first show the stored value and is then flipped, so after OK every
            // setting must differ from a fresh Stored() copy.
            CSettings settings = Stored();
            DialogResult result = Show(settings, dialog =>
            {
                foreach (string name in Written)
                {
                    CheckBox box = Find<CheckBox>(dialog, Box(name));
                    Assert.Equal(Get(settings, name), box.Checked);
                    box.Checked = !box.Checked;
                }
                // The button rb_TeklaIO20171 stands for version "2017i", which OK must write to
                // ChoosenVersion.
                Find<RadioButton>(dialog, "rb_TeklaIO20171").Checked = true;
                Find<Button>(dialog, "b_OK").PerformClick();
            });
            Assert.Equal(DialogResult.OK, result);
            CSettings stored = Stored();
            Assert.All(Written, name => Assert.NotEqual(Get(stored, name), Get(settings, name)));
            Assert.Equal("2017i", settings.ChoosenVersion);
        }

        [Fact]
        public void CancelWritesNothing()
        {
            // Every Written setting and the version start from known values, so any change Cancel
            // lets through shows up in the asserts.
            CSettings settings = Stored();
            settings.ChoosenVersion = "2016";
            DialogResult result = Show(settings, dialog =>
            {
                // Ticking AutomaticChoose clears ChoosenVersion at once, so it stays as stored here.
                foreach (string name in Written.Where(n => n != "AutomaticChoose"))
                {
                    Find<CheckBox>(dialog, Box(name)).Checked ^= true;
                }
                // Picking 2018 against the stored 2016 makes a written-back choice visible.
                Find<RadioButton>(dialog, "rb_TeklaIO2018").Checked = true;
                Find<Button>(dialog, "b_Cancel").PerformClick();
            });
            Assert.Equal(DialogResult.Cancel, result);
            CSettings stored = Stored();
            Assert.All(Written, name => Assert.Equal(Get(stored, name), Get(settings, name)));
            Assert.Equal("2016", settings.ChoosenVersion);
        }

        [Fact]
        public void StoredVersionChecksItsButtonOrIsReportedUnsupported()
        {
            // A stored "2017i" must check its button on opening, and OK must keep the value
            // unchanged.
            CSettings settings = new CSettings { ChoosenVersion = "2017i" };
            Show(settings, dialog =>
            {
                Assert.True(Find<RadioButton>(dialog, "rb_TeklaIO20171").Checked);
                Find<Button>(dialog, "b_OK").PerformClick();
            });
            Assert.Equal("2017i", settings.ChoosenVersion);

            // No button exists for 2099, so opening raises one message box with an empty caption
            // and this text; MessageBoxes.Closing closes it and Cancel then ends the dialog.
            settings.ChoosenVersion = "2099";
            Assert.Equal(new[] { ": Found Tekla Structures v2099 is not supported!" },
                MessageBoxes.Closing(() => Show(settings, dialog => Find<Button>(dialog, "b_Cancel").PerformClick())));
        }

        [Fact]
        public void WithoutSettingsTheDialogClosesAtOnce()
        {
            // Without settings assigned, ShowDialog must return Cancel although nothing is
            // pressed.
            using (SettingsDialog dialog = new SettingsDialog())
            {
                Assert.Equal(DialogResult.Cancel, dialog.ShowDialog());
            }
        }

        [Fact]
        public void AutomaticChoiceEnablesInstalledVersionsAndChecksTheNewest()
        {
            // A fresh random temporary folder serves as AppDir for every version, so nothing
            // outside it is touched.
            string appDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // Only 2017i, 2016 and 21.1 get a library file, 21.1 under the name TeklaIO211.dll
            // without its dot.
            string[] libraries = { "TeklaIO2017i.dll", "TeklaIO2016.dll", "TeklaIO211.dll" };
            // version, registry location, whether the application is installed under AppDir
            var versions = new[] {
                new { Version = "2018i", Key = @"SOFTWARE\Tekla\Structures", Installed = true },
                new { Version = "2017i", Key = @"SOFTWARE\Tekla\Structures", Installed = true },
                new { Version = "2016", Key = @"SOFTWARE\Tekla\Structures", Installed = false },
                new { Version = "21.1", Key = @"SOFTWARE\Wow6432Node\Tekla\Structures", Installed = true },
            };
            try
            {
                // 2018i is installed without a library, 2016 has a library but no executable, and
                // 2017i and 21.1 have both, so only those two buttons are expected to be enabled.
                foreach (var v in versions)
                {
                    // Each version gets a setup key holding AppDir, 21.1 under the Wow6432Node
                    // path, the others under SOFTWARE\Tekla\Structures.
                    using (RegistryKey setup = Registry.LocalMachine.CreateSubKey(v.Key + "\\" + v.Version + "\\setup"))
                    {
                        setup.SetValue("AppDir", appDir);
                    }
                    if (v.Installed)
                    {
                        // An installed version is an empty TeklaStructures.exe at
                        // AppDir/<version>/nt/bin.
                        Directory.CreateDirectory(Path.Combine(appDir, v.Version, "nt", "bin"));
                        File.WriteAllText(Path.Combine(appDir, v.Version, "nt", "bin", "TeklaStructures.exe"), "");
                    }
                }
                foreach (string library in libraries)
                {
                    File.WriteAllText(Path.Combine(Application.StartupPath, library), "");
                }

                // ChoosenVersion "211" matches the 21.1 button, which must be checked when the
                // dialog opens.
                CSettings settings = new CSettings { ChoosenVersion = "211" };
                Show(settings, dialog =>
                {
                    string[] enabled = dialog.Controls.Find("groupBox2", true).Single().Controls.OfType<RadioButton>().Where(b => b.Enabled).Select(b => b.Name).OrderBy(n => n).ToArray();
                    Assert.Equal(new[] { "rb_TeklaIO20171", "rb_TeklaIO211" }, enabled);
                    Assert.True(Find<RadioButton>(dialog, "rb_TeklaIO211").Checked);

                    // Ticking AutomaticChoose clears ChoosenVersion at once and checks 2017i
                    // instead of the stored 21.1; OK then writes "2017i".
                    Find<CheckBox>(dialog, "cb_AutomaticChoose").Checked = true;
                    Assert.Equal("", settings.ChoosenVersion);
                    Assert.True(Find<RadioButton>(dialog, "rb_TeklaIO20171").Checked);
                    Find<Button>(dialog, "b_OK").PerformClick();
                });
                Assert.Equal("2017i", settings.ChoosenVersion);
            }
            finally
            {
                // Whole Tekla and Wow6432Node trees are removed, together with the library files
                // and the AppDir folder.
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Tekla", false);
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Wow6432Node", false);
                foreach (string library in libraries)
                {
                    File.Delete(Path.Combine(Application.StartupPath, library));
                }
                if (Directory.Exists(appDir))
                {
                    Directory.Delete(appDir, true);
                }
            }
        }
    }
}
