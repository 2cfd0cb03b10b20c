using System;
using System.Net.Http;
using Garnonex.Plugin.Base.Application.Logging;
using Garnonex.Plugin.Base.Application.Settings;

namespace Garnonex.Plugin.Base.Versioning
{
    /// <summary>
    /// The installed version comes from the settings; the latest is the plain text served at
    /// LatestVersionUrl.
    /// </summary>
    public class VersioningService : IVersioningService
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
        private readonly PluginSettings _settings;
        private readonly ILogger _logger;

        public VersioningService(PluginSettings settings, ILogger logger)
        {
            _settings = settings;
            _logger = logger;
        }

        /// <summary>
        /// False only when a newer version is published; a latest version that can't be read
        /// counts as running the latest.
        /// </summary>
        public bool RunningLatestVersion()
        {
            try
            {
                string latest = Client.GetStringAsync(_settings.LatestVersionUrl).GetAwaiter().GetResult();
                return GetInstalledVersion() >= new Version(latest.Trim());
            }
            catch (Exception ex)
            {
                _logger.LogError("Could not read the latest version: " + ex.Message);
                return true;
            }
        }

        public Version GetInstalledVersion()
        {
            return new Version(_settings.Version);
        }

        public string GetDownloadLatestUrl()
        {
            return _settings.DownloadLatestUrl;
        }
    }
}
