/*
 * Detects selection changes by polling on Revit's Idling event: each idle tick reads the first
 * selected id of the active document and compares it with the one from the previous tick, raising
 * SelectionChanged with the element when a different id appears. SuppressNextEvent lets a caller
 * swallow the next detected change. The last-seen id and the suppress flag are the only state kept
 * between ticks.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Garnonex.Plugin.Base.Interfaces;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

namespace Garnonex.Plugin.Base.Services
{
    public class SelectionWatchService : ISelectionWatchService
    {
        public event EventHandler<Element> SelectionChanged;
        ElementId prevSelectedId = null;
        private readonly IElementService _elementService;
        bool suppressNextEvent = false;
        public SelectionWatchService(IElementService elementService)
        {
            _elementService = elementService;
        }

        public void Setup(UIControlledApplication uiApp)
        {
            uiApp.Idling +=
                 new EventHandler<IdlingEventArgs>((object sender, IdlingEventArgs s) =>
                 {
                     UIApplication uiapp = sender as UIApplication;

                     try
                     {
                         if (uiapp.ActiveUIDocument != null)
                         {
                             // Get uiDocument from active uiapp document
                             UIDocument uiDoc = uiapp.ActiveUIDocument;
                             // Get document in the active uiapp document
                             Document doc = uiDoc.Document;

                             // We determine Selection change here.
                             ElementId curSelectedId = _elementService.GetSelectionIds(uiDoc);
                             // Clearing the selection forgets the last id, so reselecting the same
                             // element raises the event again: select A raises A, clear, select A
                             // raises A.
                             if (curSelectedId == null)
                             {
                                 prevSelectedId = null;
                             }
                             else
                             {
                                 if (prevSelectedId == null || curSelectedId != prevSelectedId)
                                 {
                                     // One element is selected.
                                     prevSelectedId = curSelectedId;

                                     // The flag is consumed only by an actual change, and the
                                     // last-seen id is still updated, so the skipped element is
                                     // not reported on later ticks.
                                     if (suppressNextEvent)
                                     {
                                         suppressNextEvent = false;
                                     }
                                     else
                                     {
                                         Element element = _elementService.GetElementById(doc, curSelectedId);
                                         SelectionChanged(this, element);
                                     }
                                 }

                             }
                         }
                     }
                     catch (Exception)
                     {
                         // Any error drops the last-seen id, so the next successful tick reports
                         // the current selection again.
                         prevSelectedId = null;
                     }
                 });
        }

        /// <summary>
        /// Set this before changing the selection from code so that change is not reported; the
        /// flag stays set until a change is detected.
        /// </summary>
        public void SuppressNextEvent()
        {
            suppressNextEvent = true;
        }
    }
}
