namespace Garnonex.Plugin.Base.Panels.State
{
    /// <summary>
    /// The host and plugin the web panel runs in, and the areas it offers.
    /// </summary>
    public class AppState : IScriptingDto
    {
        public AppState(string hostName, string hostVersion, string pluginVersion, string[] areas)
        {
            HostName = hostName;
            HostVersion = hostVersion;
            PluginVersion = pluginVersion;
            Areas = areas;
        }

        public string HostName { get; }

        public string HostVersion { get; }

        public string PluginVersion { get; }

        public string[] Areas { get; }

        public object ObjectForTransfer()
        {
            return new
            {
                hostName = HostName,
                hostVersion = HostVersion,
                pluginVersion = PluginVersion,
                areas = Areas
            };
        }
    }
}
