using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Garnonex.Plugin.Base.Application.Logging;
using Garnonex.Plugin.Base.Application.Settings;
using Newtonsoft.Json;

namespace Garnonex.Plugin.Base.InteractionStats
{
    /// <summary>
    /// Posts each usage event to AnalyticsUrl in the background, as
    /// {client_id, events: [{name, params}]}; failures are logged, never thrown.
    /// </summary>
    public class GAInteractionStatLogger : IInteractionStatLogger
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private static readonly string ClientId = Guid.NewGuid().ToString();
        private readonly PluginSettings _settings;
        private readonly ILogger _logger;

        public GAInteractionStatLogger(PluginSettings settings, ILogger logger)
        {
            _settings = settings;
            _logger = logger;
        }

        public void LogEvent(InteractionEvent stat)
        {
            var parameters = stat.Parameters.ToDictionary(p => p.Key, p => p.Value);
            parameters["plugin_version"] = _settings.Version;
            string body = JsonConvert.SerializeObject(new
            {
                client_id = ClientId,
                events = new[] { new { name = stat.Name, @params = parameters } }
            });
            Task.Run(() => Send(body));
        }

        private async Task Send(string body)
        {
            try
            {
                using (var content = new StringContent(body, Encoding.UTF8, "application/json"))
                using (HttpResponseMessage response = await Client.PostAsync(_settings.AnalyticsUrl, content))
                {
                    response.EnsureSuccessStatusCode();
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("Could not send usage event: " + ex.Message);
            }
        }
    }
}
