/*
 * Watches Revit selection after Setup and raises SelectionChanged with an Element.
 * SuppressNextEvent skips one notification.
 */
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Garnonex.Plugin.Base.Interfaces
{
    public interface ISelectionWatchService
    {
        void Setup(UIControlledApplication uiApp);

        event EventHandler<Element> SelectionChanged;

        void SuppressNextEvent();
    }
}
