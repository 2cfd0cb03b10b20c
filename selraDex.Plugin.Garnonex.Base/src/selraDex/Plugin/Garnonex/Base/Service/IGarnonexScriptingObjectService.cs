/*
 * Contract for a service bound to a WebView2 browser and a dockable panel service, fed document
 * and per-element selection state, and given the UIApplication through Idling.
 */
using Garnonex.Plugin.Base;
using Garnonex.Plugin.Base.Panels.State;
using Garnonex.Plugin.Chorus.Base.Service;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.Web.WebView2.Wpf;
using selraDex.Plugin.Garnonex.Base.Models;
using selraDex.Plugin.Garnonex.Base.Models.Association;

namespace selraDex.Plugin.Garnonex.Base.Service
{
    public interface IGarnonexScriptingObjectService
    {
        void Initialise(WebView2 browser, IDockablePanelService panelService);
        void SetDocumentState(DocumentState state);
        void SetSelectionState(SelectionState state, Element element);
        void Idling(UIApplication uiApp);
    }
}
