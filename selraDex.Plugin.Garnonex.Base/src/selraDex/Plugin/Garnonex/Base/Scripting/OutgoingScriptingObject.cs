/*
 * Pushes events into the WebView2 page by running a script that dispatches a DOM CustomEvent named
 * after the event, with the payload as its detail, then logs the event and the script.
 */
using Microsoft.Web.WebView2.Wpf;
using selraDex.Plugin.Garnonex.Base.Service;
using Garnonex.Plugin.Garnonex.Base.Scripting;
using Garnonex.Plugin.Base.Scripting;
using Newtonsoft.Json;

namespace selraDex.Plugin.Garnonex.Base.Scripting
{
    public class OutgoingScriptingObject : ScriptingObjectBase
    {
        private readonly WebView2 _webBrowser;
        private IDebugConsoleService _debugConsoleService;

        public OutgoingScriptingObject(WebView2 webBrowser, IDebugConsoleService debugConsoleService)
        {
            _webBrowser = webBrowser;
            _debugConsoleService = debugConsoleService;
        }

        public void SendInboundEvent(JsonEvent ev)
        {
            var payloadJson = ev.PayloadToJson();
            // Serializing the name turns it into a quoted, escaped JavaScript string literal,
            // while the payload JSON is inserted as is and reads as an object literal.
            var script = "document.dispatchEvent(new CustomEvent(" + JsonConvert.SerializeObject(ev.event_name) + ",{detail: " + payloadJson + "}));";
            ExecuteScriptAsync(script);
            // Log outgoing message
            var debugString = "Inbound event sent:\n" + ev.ToJson() + "\nJavaScript:\n" + script;
            _debugConsoleService?.Write(debugString, true);
        }

        private void ExecuteScriptAsync(string script)
        {
            // With no browser nothing runs, yet the event is still logged.
            if (_webBrowser != null)
                _webBrowser.ExecuteScriptAsync(script);
        }
    }
}
