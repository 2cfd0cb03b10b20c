/*
 * Builds the wiring the panel-side tests share: a test model, its parameter and element services,
 * a document service bound to the model's document, and a JsonEventProcessor that also takes a
 * recording panel and a fixed version. Send is the round trip: it serialises an event name and
 * payload to JSON, hands the parsed event to the processor, then asks the processor for the
 * inbound reply against the model's UI application. The remaining classes record or fix what the
 * panel, versioning and scripting interfaces return, so tests can assert which calls were made and
 * which states were pushed.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Garnonex.Plugin.Base.Panels.State;
using Garnonex.Plugin.Base.Versioning;
using Garnonex.Plugin.Chorus.Base.Service;
using Garnonex.Plugin.Garnonex.Base.Scripting;
using Garnonex.Plugin.Base.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using selraDex.Plugin.Garnonex.Base.Models;
using selraDex.Plugin.Garnonex.Base.Service;

namespace Garnonex.Tests
{
    /// <summary>
    /// The web event processor joined as the scripting service joins it, on the test model. Send
    /// feeds the page's JSON and answers the reply the page would get, or null.
    /// </summary>
    internal class PanelFixture
    {
        public readonly TestModel Model = new TestModel();
        public readonly ParameterService Parameters;
        public readonly GarnonexRevitDocumentService Documents;
        public readonly RecordingPanel Panel = new RecordingPanel();
        public readonly FixedVersion Versions = new FixedVersion();
        public readonly UIControlledApplication Host;
        private readonly JsonEventProcessor _processor;

        public PanelFixture()
        {
            Parameters = Model.ParameterService();
            var elements = Model.ElementService();
            Documents = new GarnonexRevitDocumentService(Parameters, new FixedUserSettings(), elements);
            // Makes the model's document the active one on the document service that the processor
            // also receives.
            Documents.SetActiveDocument(Model.Doc);
            _processor = new JsonEventProcessor(Parameters, Versions, Panel, Documents, elements);
            // Host wraps the model's application, so tests can raise idling, view-activation and
            // document events on it.
            Host = new UIControlledApplication(new ControlledApplication(Model.App));
        }

        /// <summary>
        /// The document's creation GUID as a string, the value that payloads pass as guid.
        /// </summary>
        public string Guid => Model.Doc.CreationGUID.ToString();

        public JObject Send(string eventName, object payload)
        {
            var json = JsonConvert.SerializeObject(new { event_name = eventName, payload });
            // Handling the event and fetching the reply are two separate calls. A null inbound
            // event becomes a null result, which is what tests check for "no reply".
            _processor.ProcessOutboundEvent(JsonEvent.Parse(json, true));
            var reply = _processor.GetInboundEvent(Model.UiApp);
            return reply == null ? null : JObject.Parse(reply.ToJson());
        }

        public void AssociateSpecification(string projectId = "P1", string specificationId = "SP1")
        {
            Send("AssociateSpecifications", new { guid = Guid, project_id = projectId, project_name = "Tower", specification_id = specificationId });
        }

        /// <summary>
        /// Fixes project P1, specification SP1, code W1 and schedule SC1/Finishes; only the model
        /// id, section id and title vary between calls.
        /// </summary>
        public JObject AssociateSection(string modelId, string sectionId = "S1", string title = "Walls")
        {
            return Send("AssociateSections", new
            {
                project_id = "P1", specification_id = "SP1", model_id = modelId,
                section_id = sectionId, section_title = title, section_code = "W1", schedule_id = "SC1", schedule_name = "Finishes",
            });
        }
    }

    internal class RecordingPanel : IDockablePanelService
    {
        public readonly List<string> Calls = new List<string>();
        public bool? IsVisible { get; private set; }
        public bool IsRevit2022 => false;
        /// <summary>
        /// Register and Hide leave the panel hidden and Show marks it visible. Each call is logged
        /// by name, and Enable has the document reference appended.
        /// </summary>
        public void Register() { Calls.Add("Register"); IsVisible = false; }
        public void Show() { Calls.Add("Show"); IsVisible = true; }
        public void Hide() { Calls.Add("Hide"); IsVisible = false; }
        public void UpdateRequired() => Calls.Add("UpdateRequired");
        public void NavigateToHome() => Calls.Add("NavigateToHome");
        public void Enable(DocumentState state) => Calls.Add("Enable " + state.DocumentRef);
        public void NavigationCompleted(string documentRef, string url) => Calls.Add("NavigationCompleted");
    }

    internal class FixedVersion : IVersioningService
    {
        /// <summary>
        /// Always reports itself as up to date, with 1.2.0 as the installed version.
        /// </summary>
        public bool RunningLatestVersion() => true;
        public Version GetInstalledVersion() => new Version(1, 2, 0);
        public string GetDownloadLatestUrl() => "http://download.example/";
    }

    internal class RecordingScripting : IGarnonexScriptingObjectService
    {
        public readonly List<DocumentState> Documents = new List<DocumentState>();
        public readonly List<SelectionState> Selections = new List<SelectionState>();
        public void Initialise(Microsoft.Web.WebView2.Wpf.WebView2 browser, IDockablePanelService panelService) { }
        /// <summary>
        /// Keeps each pushed document and selection state in order. The element passed along with a
        /// selection is not kept.
        /// </summary>
        public void SetDocumentState(DocumentState state) => Documents.Add(state);
        public void SetSelectionState(SelectionState state, Element element) => Selections.Add(state);
        public void Idling(UIApplication uiApp) { }
    }
}
