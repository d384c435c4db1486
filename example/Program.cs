using System;
using System.Reflection;
using System.Windows.Forms;

// Does what the plug-in's host does with the dialog: hands it the settings and, after OK, uses them.
static class Program
{
    [STAThread]
    static void Main()
    {
        TeklaIOPlugin.CSettings settings = new TeklaIOPlugin.CSettings();
        using (TeklaIO.SettingsDialog dialog = new TeklaIO.SettingsDialog())
        {
            dialog.settings = settings;
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
        }
        foreach (FieldInfo field in typeof(TeklaIOPlugin.CSettings).GetFields())
        {
            Console.WriteLine(field.Name + "=" + field.GetValue(settings));
        }
    }
}
