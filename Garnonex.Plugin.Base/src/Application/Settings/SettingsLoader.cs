using System.IO;
using Garnonex.Plugin.Base.Application.Helpers.FileReader;

namespace Garnonex.Plugin.Base.Application.Settings
{
    public static class SettingsLoader
    {
        public const string SettingsFileName = "GarnonexSettings.json";

        /// <summary>
        /// Reads GarnonexSettings.json beside the add-in; relative asset paths are resolved against
        /// the add-in's folder.
        /// </summary>
        public static PluginSettings LoadSettings(string assemblyLocation)
        {
            string folder = Path.GetDirectoryName(assemblyLocation);
            PluginSettings settings = new FileParser().ParseJson<PluginSettings>(Path.Combine(folder, SettingsFileName));
            settings.AssetLocation = Path.GetFullPath(settings.AssetLocation, folder);
            settings.InstalledSharedParameterFile = Path.GetFullPath(settings.InstalledSharedParameterFile, folder);
            return settings;
        }
    }
}
