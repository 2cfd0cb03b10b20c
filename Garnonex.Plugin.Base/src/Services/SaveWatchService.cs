/*
 * Merges three Revit application events into one notification: Setup subscribes to the saved,
 * saved-as and synchronized-with-central events, each handler drops outcomes that did not succeed,
 * and the rest pass through DocumentSaved to ProjectSavedDelegate.
 */
using Garnonex.Plugin.Base.Interfaces;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using System;
using Document = Autodesk.Revit.DB.Document;

namespace Garnonex.Plugin.Base.Services
{
    /// <summary>
    /// Listens to the project save events.
    /// </summary>
    public class SaveWatchService : ISaveWatchService
    {
        /// <summary>
        /// Raised for a save, a save-as and a sync with central alike, once it has succeeded; the
        /// handler gets only the document.
        /// </summary>
        public event ProjectSaved ProjectSavedDelegate;
        /// <summary>
        /// Call once at startup; each call adds another handler to all three events, so a second
        /// call would raise ProjectSavedDelegate twice per save.
        /// </summary>
        public void Setup(UIControlledApplication uiApplication)
        {
            //https://efcis-help.autodesk.com/cloud/v2023/ENU/Revit-API/Revit_API_Developers_Guide/Revit_SDK/Revit_API_Revit_API_Developers_Guide_Introduction_Events.htm?hl=response%2Cstatuscode%2Csaveashandling
            uiApplication.ControlledApplication.DocumentSaved += new EventHandler<DocumentSavedEventArgs>(ControlledApplication_DocumentSaved);
            uiApplication.ControlledApplication.DocumentSavedAs += new EventHandler<DocumentSavedAsEventArgs>(ControlledApplication_DocumentSavedAs);
            uiApplication.ControlledApplication.DocumentSynchronizedWithCentral += new EventHandler<DocumentSynchronizedWithCentralEventArgs>(ControlledApplication_DocumentSynchronizedWithCentral);
        }

        /// <summary>
        /// A sync with central is treated like a local save, so subscribers react to both the same
        /// way.
        /// </summary>
        private void ControlledApplication_DocumentSynchronizedWithCentral(object sender, DocumentSynchronizedWithCentralEventArgs e)
        {
            // Failed or cancelled syncs are ignored, so subscribers never get a document whose
            // save did not complete.
            if (e.Status == RevitAPIEventStatus.Succeeded)
                DocumentSaved(e.Document);

        }

        private void ControlledApplication_DocumentSavedAs(object sender, DocumentSavedAsEventArgs e)
        {
            if (e.Status == RevitAPIEventStatus.Succeeded)
                DocumentSaved(e.Document);
        }

        private void ControlledApplication_DocumentSaved(object sender, DocumentSavedEventArgs e)
        {
            if (e.Status == RevitAPIEventStatus.Succeeded)
                DocumentSaved(e.Document);
        }

        /// <summary>
        /// The status and the kind of event are not passed on, so subscribers cannot tell which of
        /// the three events fired.
        /// </summary>
        private void DocumentSaved(Document revitDocument)
        {
            // Nothing is raised when no subscriber is attached.
            ProjectSavedDelegate?.Invoke(revitDocument);
        }
    }
}
