/*
 * Keeps the scripting service's document and selection state in step with Revit view activation,
 * document open and create, project saves, idling and selection changes. The four document events
 * go through UpdateDocument. It first makes the document active in the document service, then
 * sends the scripting service a DocumentState built from a compatibility check. A selection change
 * becomes a SelectionState. It carries the element's type and that type's subgroup only when the
 * element passes the user's element type filter. All handlers are attached in the constructor.
 */
using Garnonex.Plugin.Base.Application.UserSettings;
using Garnonex.Plugin.Base.Extensions;
using Garnonex.Plugin.Base.Interfaces;
using Garnonex.Plugin.Base.Panels.State;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using selraDex.Plugin.Garnonex.Base.Controllers;
using selraDex.Plugin.Garnonex.Base.Models;
using selraDex.Plugin.Garnonex.Base.Models.Association;
using selraDex.Plugin.Garnonex.Base.Service;

namespace selraDex.Plugin.Garnonex.Base.Controllers
{
    /// <summary>
    /// Keeps the document and selection state in the scripting service in step with Revit events.
    /// </summary>
    public class GarnonexRevitApplicationController : IGarnonexRevitDocumentController
    {
        private readonly IGarnonexRevitDocumentService _documentService;
        private readonly IGarnonexScriptingObjectService? _scriptingService;
        private readonly IUserSettings? _userSettings;

        public GarnonexRevitApplicationController(UIControlledApplication app, IGarnonexRevitDocumentService documentService, IGarnonexScriptingObjectService scriptingService,
            IUserSettings userSettings, ISaveWatchService saveService, ISelectionWatchService selectionWatchService)
        {
            _documentService = documentService;
            _scriptingService = scriptingService;
            _userSettings = userSettings;

            // A view activation also runs UpdateDocument, so switching between views of different
            // open documents updates the active document and its state.
            app.ViewActivated += this.View_Activated;
            app.ControlledApplication.DocumentOpened += this.Document_Opened;
            app.ControlledApplication.DocumentCreated += this.Document_Created;
            app.Idling += Idling;
            selectionWatchService.SelectionChanged += SelectionWatchService_SelectionChanged;

            // After a save the document is run through UpdateDocument again, so the state that is
            // sent uses the document's title and read-only flags as they are after the save.
            saveService.ProjectSavedDelegate += SaveService_ProjectSavedDelegate;
        }

        private void SaveService_ProjectSavedDelegate(Autodesk.Revit.DB.Document document)
        {
            this.UpdateDocument(document);
        }

        private void View_Activated(object? sender, Autodesk.Revit.UI.Events.ViewActivatedEventArgs e)
        {
            this.UpdateDocument(e.Document);
        }

        private void Document_Created(object? sender, Autodesk.Revit.DB.Events.DocumentCreatedEventArgs e)
        {
            this.UpdateDocument(e.Document);
        }

        private void Document_Opened(object? sender, Autodesk.Revit.DB.Events.DocumentOpenedEventArgs e)
        {
            this.UpdateDocument(e.Document);
        }

        private void Idling(object? sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
        {
            // The sender is cast with as, so a sender that is not a UIApplication reaches the
            // service as null.
            var uiApp = sender as Autodesk.Revit.UI.UIApplication;
            this._scriptingService.Idling(uiApp);
        }

        /// <summary>
        /// The active document is set before compatibility is checked, so incompatible documents
        /// are still tracked.
        /// </summary>
        private void UpdateDocument(Autodesk.Revit.DB.Document document)
        {
            this._documentService.SetActiveDocument(document);

            // For an editable project document, warningMsg stays empty, so the state carries the
            // id, the title and an empty warning. For a family document the result is false, and
            // the state is (null, null, "The current document is a family document.").
            var result = IsGarnonexCompatibleDoc(document, out string warningMsg);

            // Incompatible documents send null id and title, with the warning message.
            DocumentState newState = result ? new DocumentState(document.Id().ToString(), document.Title, warningMsg) : new DocumentState(null, null, warningMsg);

            this._scriptingService.SetDocumentState(newState);
        }

        private void SelectionWatchService_SelectionChanged(object? sender, Autodesk.Revit.DB.Element? selectedElement)
        {
            // Both values stay null when nothing is selected or the element fails the filter, so
            // the service then gets a SelectionState with a null Type and a null type argument.
            AssociableType? associableType = null;
            ElementType? type = null;

            // An element is only treated as associable when it passes the user's element type
            // filter.
            if ((selectedElement is not null) && selectedElement.IsAssociableElement(_userSettings.ElementTypeFilter))
            {
                // The type is looked up in the selected element's own document. It is null when
                // the type id does not resolve to an ElementType, and that null is then passed to
                // GetSubgroup.
                type = selectedElement.Document.GetElement(selectedElement.GetTypeId()) as ElementType;
                var subgroup = this._documentService.GetSubgroup(type);
                associableType = new(type, subgroup);
            }

            this._scriptingService.SetSelectionState(new SelectionState { Type = associableType }, type);
        }

        private bool IsGarnonexCompatibleDoc(Document doc, out string warningMsg)
        {
            // Starts empty so that a compatible document returns no warning text.
            warningMsg = "";
            // Family documents are checked before read-only ones, so a read-only family reports
            // the family warning.
            if (doc.IsFamilyDocument)
            {
                warningMsg = $"The current document is a family document.";
                return false;
            }
            else if (doc.IsReadOnlyFile || doc.IsReadOnly)
            {
                warningMsg = $"The current document is read-only.";
                return false;
            }

            return true;
        }
    }
}
