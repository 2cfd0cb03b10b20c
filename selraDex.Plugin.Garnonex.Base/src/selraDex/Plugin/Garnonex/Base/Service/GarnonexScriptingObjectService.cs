/*
 * Connects the web panel with the Revit side and keeps the state the two share. Initialise builds
 * the event processor and the two scripting objects, points the incoming object's delegates at
 * handlers here, and registers that object with the page as a host object; until it has run,
 * Idling and the state setters do nothing. Calls from the page pass through those handlers to the
 * document service or the event processor. In the other direction, each Idling call asks the
 * processor for one inbound event and sends it to the page, while document and selection changes
 * update the state provider that GetAllState reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using selraDex.Plugin.Garnonex.Base.Models.Association;
using selraDex.Plugin.Garnonex.Base.Models;
using selraDex.Plugin.Garnonex.Base.Scripting;
using Garnonex.Plugin.Garnonex.Base.Scripting;
using Garnonex.Plugin.Base;
using Garnonex.Plugin.Base.InteractionStats;
using Garnonex.Plugin.Base.Interfaces;
using Garnonex.Plugin.Base.Panels.State;
using Garnonex.Plugin.Base.Versioning;
using Garnonex.Plugin.Chorus.Base.Service;
using Microsoft.Web.WebView2.Wpf;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace selraDex.Plugin.Garnonex.Base.Service
{
    public class GarnonexScriptingObjectService : IGarnonexScriptingObjectService
    {
        /// <summary>
        /// Written by SetDocumentState and SetSelectionState, read by GetAllState, and checked by
        /// the update handler to match document references.
        /// </summary>
        private readonly GarnonexStateProvider _state;
        private readonly IGarnonexRevitDocumentService _revitDocumentService;
        private readonly IInteractionStatLogger _interactionStatLogger;
        private IDebugConsoleService _debugConsoleService;
        /// <summary>
        /// Objects for bidirectional web messaging over JsonEvent
        /// </summary>
        private IncomingScriptingObject _incomingScriptingObject;
        private OutgoingScriptingObject _outgoingScriptingObject;
        private JsonEventProcessor _eventProcessor;
        private IVersioningService _versioningService;
        private IParametersService _parametersService;
        private IElementService _elementService;
        private IDockablePanelService _panelService;
        private bool _isInitialized;
        
        public GarnonexScriptingObjectService(AppState appState, IGarnonexRevitDocumentService documentService, IInteractionStatLogger interactionStatLogger, IDebugConsoleService debugConsoleService, IParametersService parametersService,
            IVersioningService versioningService, IElementService elementService)
        { 
            _state = new GarnonexStateProvider(appState);
            _revitDocumentService = documentService;
            _elementService = elementService;
            _interactionStatLogger = interactionStatLogger;
            _debugConsoleService = debugConsoleService;
            _parametersService = parametersService;
            _versioningService = versioningService;
        }
        
        /// <inheritdoc />
        public void Initialise(WebView2 browser, IDockablePanelService panelService)
        {
            // The processor is created before the delegates are assigned, because the outbound
            // event handler calls it.
            _eventProcessor = new JsonEventProcessor(_parametersService, _versioningService, panelService, _revitDocumentService, _elementService);
            _panelService = panelService;
            _incomingScriptingObject = new IncomingScriptingObject(browser, _debugConsoleService);
            _outgoingScriptingObject = new OutgoingScriptingObject(browser, _debugConsoleService);
            _incomingScriptingObject.GetAllTypesInDocumentDelegate += ScriptingObject_GetAllDocumentTypes;
            _incomingScriptingObject.GetAllTypesInDocumentWithParamsDelegate += ScriptingObject_GetAllDocumentTypesWithParams;
            _incomingScriptingObject.GetAllStateDelegate += ScriptingObject_GetAllState;
            _incomingScriptingObject.SelectInstancesOfTypesDelegate += ScriptingObject_SelectInstancesOfType;
            _incomingScriptingObject.UpdatePropertiesDelegate += ScriptingObject_UpdateProperties;
            _incomingScriptingObject.ProcessOutboundEventDelegate += ScriptingObject_ProcessOutboundEvent;
            // The page calls the incoming object's methods as chrome.webview.hostObjects.garnonex.
            browser?.CoreWebView2?.AddHostObjectToScript("garnonex", _incomingScriptingObject);
            // The flag is set even when the browser is null, in which case nothing is registered
            // or received. When only CoreWebView2 is null, the host object is missing but posted
            // messages still arrive.
            _isInitialized = true;
        }
        
        /// <inheritdoc />
        public void Idling(UIApplication uiApp)
        {
            if (!_isInitialized)
                return; 
            try
            {
                // A null result means no event is pending, and at most one event is sent per
                // Idling call.
                var evt = _eventProcessor.GetInboundEvent(uiApp);
                if(evt != null)
                    _outgoingScriptingObject.SendInboundEvent(evt);
            }
            catch (Exception e)
            {
                _debugConsoleService.ReportError("Inbound event error: " + e.Message);
                // A GeneralError event tells the page about the failure. Sending it has its own
                // try block, so a second failure is only reported and does not leave Idling.
                try
                {
                    var errorEvent = JsonEvent.Create(new In_GeneralError {message = e.Message});
                    _outgoingScriptingObject.SendInboundEvent(errorEvent);
                }
                catch (Exception e2)
                {
                    _debugConsoleService.ReportError("Could not send inbound GeneralError event." + e2.Message);
                }
            }
        }
        
        /// <summary>
        /// Event handler for when the document state changes, typically from ApplicationEventHandler
        /// </summary>
        /// <param name="state"></param>
        public void SetDocumentState(DocumentState state)
        {
            if (!_isInitialized)
                return;
            // An equal state is skipped only when it has a valid reference; a state without one is
            // stored and the panel is enabled again each time.
            if(state.HasValidRef() && state.Equals(_state.DocumentState))
                return;
            _state.DocumentState = state;
            _panelService.Enable(state);
        }
        
        /// <summary>
        /// Event handler for when element selection changes, typically from ApplicationEventHandler
        /// </summary>
        /// <param name="state"></param>
        /// <param name="element"></param>
        public void SetSelectionState(SelectionState state, Element element)
        {
            if (!_isInitialized)
                return;
            // Only the type ids are compared. Selecting another instance of the same type, or
            // moving between two selections without a type, therefore changes nothing, not even
            // the stored state.
            if(state.Type?.Id == _state.SelectionState.Type?.Id)
                return;
            _state.SelectionState = state;
            try 
            {
                if(!string.IsNullOrEmpty(state.Type?.Id))
                {
                    // The change is fed to the event processor as a synthetic outbound event,
                    // taking the same path as a message from the page. A selection without a type
                    // id is stored but sends nothing.
                    var ev = new Out_Fake_SetCurrentSelectedElement(){ model_id = state.Type?.Id };
                    _eventProcessor.ProcessOutboundEvent(JsonEvent.Create(ev));
                    return;
                } 
            }
            catch(Exception e) { _debugConsoleService.ReportError("Error on selection changed: " + e.Message); }
        }

        private void ScriptingObject_ProcessOutboundEvent(JsonEvent ev)
        {
            _eventProcessor.ProcessOutboundEvent(ev);
        }
        
        private void ScriptingObject_UpdateProperties(string documentRef, string classificationPrefix, Dictionary<string, List<QuavovexTypeProperty>> updates)
        {
            // Updates whose document reference differs from the current document state are dropped
            // silently and before logging, so changes meant for another document are never
            // applied.
            if (!string.Equals(documentRef, _state.DocumentState.DocumentRef))
                return;
            _interactionStatLogger.LogEvent(new InteractionEvent("UpdateProperties",new[]{new KeyValuePair<string, string>("classification", classificationPrefix)}));
            _revitDocumentService.UpdateProperties(classificationPrefix, updates);
        }
        
        private void ScriptingObject_SelectInstancesOfType(string typeReference)
        {
            // Convert.ToInt64 throws for text that is not numeric; ids take the whole long range.
            _revitDocumentService.SelectInstanceOfType(Convert.ToInt64(typeReference));
        }
        
        private CombinedState ScriptingObject_GetAllState()
        {
            return _state.GetAllState();
        }
        
        private ICollection<AssociableType> ScriptingObject_GetAllDocumentTypes()
        {
            return _revitDocumentService.GetAllDocumentTypes();
        }
        
        private ICollection<AssociableType> ScriptingObject_GetAllDocumentTypesWithParams(string classificationPrefix, string[] paramNames)
        {
            // The page's prefix and parameter names go straight to the document service; this is
            // the handler GetAllTypesInDocument reaches.
            return _revitDocumentService.GetAllDocumentTypes(classificationPrefix, paramNames);
        }
    }
}
