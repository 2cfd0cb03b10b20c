/*
 * Contract for controlling a Revit dockable panel: registering it, showing or hiding it,
 * navigating it and enabling it from a document state. IsVisible is nullable, so callers must
 * handle a null visibility.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Garnonex.Plugin.Base.Application.Logging;
using Garnonex.Plugin.Base.Panels.State;

namespace Garnonex.Plugin.Chorus.Base.Service
{
    public interface IDockablePanelService
    {
        bool? IsVisible { get; }

        bool IsRevit2022 { get; }

        void Register();

        void Show();

        void Hide();

        void UpdateRequired();

        void NavigateToHome();

        void Enable(DocumentState state);

        void NavigationCompleted(string documentRef, string url);
    }
}
