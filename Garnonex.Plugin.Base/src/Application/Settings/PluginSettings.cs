namespace Garnonex.Plugin.Base.Application.Settings
{
    /// <summary>
    /// The add-in's settings, read from GarnonexSettings.json beside the add-in.
    /// </summary>
    public class PluginSettings
    {
        public string Version { get; set; }

        public string RibbonTabName { get; set; }

        /// <summary>
        /// Folder of the shipped assets (icons, tags, filter, shared parameter file).
        /// </summary>
        public string AssetLocation { get; set; }

        public string InstalledSharedParameterFile { get; set; }

        public string HelpLink_Support { get; set; }

        public string HelpLink_Feedback { get; set; }

        public bool Enable_Garnonex { get; set; }

        public bool Enable_GarnonexSupport { get; set; }

        public bool ProccessLinkedDocuments { get; set; }

        /// <summary>
        /// Home page of the web panel.
        /// </summary>
        public string PanelUrl { get; set; }

        /// <summary>
        /// Answers the latest plugin version as plain text.
        /// </summary>
        public string LatestVersionUrl { get; set; }

        public string DownloadLatestUrl { get; set; }

        public string AnalyticsUrl { get; set; }
    }
}
