/*
 * Takes messages from the hosted WebView2 page and hands them to delegates that the owning service
 * assigns after construction. Messages arrive by two routes. Posted web messages are parsed into a
 * JsonEvent and passed on. Script can also call the public methods directly once the object is
 * registered as a host object. Payload strings are deserialized before a delegate runs, and
 * results are serialized back into strings for the page, so each delegate a method uses must be
 * assigned before the page calls it.
 */
using System;
using Microsoft.Web.WebView2.Wpf;
using System.Linq;
using selraDex.Plugin.Garnonex.Base.Models.Association;
using selraDex.Plugin.Garnonex.Base.Models;
using selraDex.Plugin.Garnonex.Base.Service;
using Garnonex.Plugin.Garnonex.Base.Scripting;
using Garnonex.Plugin.Base.Panels.State;
using Garnonex.Plugin.Base.Scripting;
using Microsoft.Web.WebView2.Core;

namespace selraDex.Plugin.Garnonex.Base.Scripting
{
    /// <summary>
    /// Both attributes are needed for WebView2 to expose the public methods to script through
    /// AddHostObjectToScript.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class IncomingScriptingObject : ScriptingObjectBase
    {
        private IDebugConsoleService _debugConsoleService;
        internal GetAllTypesInDocument GetAllTypesInDocumentDelegate;
        internal GetAllTypesInDocumentWithParams GetAllTypesInDocumentWithParamsDelegate;
        internal UpdateProperties UpdatePropertiesDelegate;
        internal SelectInstancesOfTypes SelectInstancesOfTypesDelegate;
        internal GetAllState GetAllStateDelegate;
        internal ProcessOutboundEvent ProcessOutboundEventDelegate;
        
        public IncomingScriptingObject(WebView2 browser, IDebugConsoleService debugConsoleService)
        {
            _debugConsoleService = debugConsoleService;
            if(browser != null)
                browser.WebMessageReceived += this.WebMessageReceived;
        }

        /// <summary>
        /// The message text is read as JSON first, then as a plain string, then through ToString,
        /// so some text is available for the log even when parsing fails. Any exception from
        /// parsing, logging or processing is caught and reported together with that raw text.
        /// </summary>
        private void WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs args)
        {
            string argsString = "";
            try
            {
                try { argsString = args.WebMessageAsJson; }
                catch (Exception)
                {
                    try { argsString = args.TryGetWebMessageAsString(); }
                    catch (Exception) { argsString = args.ToString(); }
                }
                var ev = JsonEvent.Parse(argsString, true);
                // Log incoming message
                var debugString = "Outbound event received and parsed:\n" + ev.ToJson() + "\nMessage:\n" + argsString;
                _debugConsoleService?.Write(debugString, true);
                ProcessOutboundEvent(ev);
                return;
            }
            catch(Exception ex)
            {
                _debugConsoleService?.ReportError(("Outbound event parsing error.\nReceived event: " + argsString + "\nDetails: " + ex.Message));
            }
        }
        
        public void ProcessOutboundEvent(JsonEvent ev)
        {
            ProcessOutboundEventDelegate(ev);
        }

        /// <summary>
        /// The handler that receives these updates ignores them when documentId does not name the
        /// current document.
        /// </summary>
        public void UpdateProperties(string documentId, string classificationPrefix, string updatePayload)
        {
            var updates = Deserialize<Dictionary<string, List<QuavovexTypeProperty>>>(updatePayload);
            UpdatePropertiesDelegate(documentId, classificationPrefix, updates);
        }

        public string GetAllTypesInDocument(string classificationPrefix, string paramNamesPayload)
        {
            var paramNames = Deserialize<string[]>(paramNamesPayload);
            var associableTypes = GetAllTypesInDocumentWithParamsDelegate(classificationPrefix, paramNames.Select(p => p.ToString()).ToArray());
            return SerializeForChorus(associableTypes);
        }
        
        public string GetAllState()
        {
            var result = GetAllStateDelegate();
            return SerializeForChorus(result);
        }
    }
}
