// Stand-in for the online updater, the maker's own program, written from its callers in Module1.
// "OnlineUpdater.exe /SILENT <AppName>" exits with the newest update of <AppName> in the folder
// "updates" beside it, packed the way PackVersion packs it, when that is newer than the installed
// DisplayVersion, and with 0 when it is not. With no arguments it stands for the interactive
// updater: it appends "OnlineUpdater started" to OnlineUpdater.log beside it.
// Built with Mono's mcs: mcs -out:OnlineUpdater.exe stubs/OnlineUpdater.cs
using System;
using System.IO;
using Microsoft.Win32;

static class OnlineUpdater
{
    static int Main(string[] args)
    {
        string folder = AppDomain.CurrentDomain.BaseDirectory;
        if (args.Length < 2 || args[0] != "/SILENT")
        {
            File.AppendAllText(Path.Combine(folder, "OnlineUpdater.log"), "OnlineUpdater started" + Environment.NewLine);
            return 0;
        }
        string appName = string.Join(" ", args, 1, args.Length - 1);
        RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + appName);
        Version installed = new Version(key == null ? "0.0.0.0" : (string)key.GetValue("DisplayVersion", "0.0.0.0"));
        Version newest = installed;
        string updates = Path.Combine(folder, "updates");
        foreach (string file in Directory.Exists(updates) ? Directory.GetFiles(updates, appName + "_*.*") : new string[0])
        {
            // <AppName>_a.b.c.d.<extension>
            string[] parts = Path.GetFileName(file).Substring(appName.Length + 1).Split('.');
            Version version;
            if (parts.Length > 4 && Version.TryParse(string.Join(".", parts, 0, 4), out version) && version > newest)
            {
                newest = version;
            }
        }
        if (newest == installed)
        {
            return 0;
        }
        return ((newest.Major << 2 | newest.Minor) << 14 | newest.Build) << 13 | newest.Revision;
    }
}
