namespace TeklaIOPlugin
{
    /// <summary>
    /// The plug-in's settings that SettingsDialog shows and writes back; the host loads and saves them.
    /// </summary>
    public class CSettings
    {
        public bool DisplayTextOutput;
        public bool UseActualsAsStartNumber;
        public bool TryToSetMainParts;
        public bool IncludeProfile;
        public bool IncludePlate;
        public bool IncludeSolid;
        public bool IncludeBolt;
        public bool IncludeWeld;
        public bool IncludeGrid;
        public bool IncludeRebar;
        public bool CleanGridsFirst;
        public bool AutomaticChoose;
        public string ChoosenVersion = "";
    }
}
