/*
 * Answers the web panel's questions about the active Revit document and passes its requests back.
 * Type listings are built directly from the document set by SetActiveDocument. Each listing holds
 * every type in use by an associable instance, and host types with a compound structure also get a
 * Materials group of their layer materials. Selection and property changes are not applied here:
 * their arguments are stored on an external event handler, which is then raised.
 */
using System.Collections.Generic;
using System.Linq;
using selraDex.Plugin.Garnonex.Base.ExternalEvents;
using selraDex.Plugin.Garnonex.Base.Models.Association;
using selraDex.Plugin.Garnonex.Base.Service;
using Garnonex.Plugin.Base;
using Garnonex.Plugin.Base.Application.UserSettings;
using Garnonex.Plugin.Base.ExternalEvents;
using Garnonex.Plugin.Base.Extensions;
using Garnonex.Plugin.Base.Interfaces;
using Autodesk.Revit.DB;

namespace selraDex.Plugin.Garnonex.Base.Service
{
    public class GarnonexRevitDocumentService : IGarnonexRevitDocumentService
    {
        private Document _activeDocument;
        private readonly IUserSettings _userSettings;
        private readonly ExternalEventContext<UpdateProperties> _updatePropertiesEvent;
        private readonly ExternalEventContext<SyncSelection> _syncSelectionEvent;
        private readonly IElementService _elementService;
        
        public GarnonexRevitDocumentService(IParametersService parameterService, IUserSettings userSettings, IElementService elementService)
        {
            _updatePropertiesEvent = new ExternalEventContext<UpdateProperties>(new UpdateProperties(parameterService));
            _syncSelectionEvent = new ExternalEventContext<SyncSelection>(new SyncSelection());
            _userSettings = userSettings;
            _elementService = elementService;
        }
        
        /// <inheritdoc />
        public void SetActiveDocument(Document document)
        {
            _activeDocument = document;
        }

        public ICollection<AssociableType> GetAllDocumentTypes(string classificationPrefix = null, string[] paramNames = null)
        {
            // No document, or a family document, gives an empty list rather than null.
            if(_activeDocument == null || _activeDocument.IsFamilyDocument)
                return new List<AssociableType>();
            var types = GetTypesFilteredByQuavovex();
            return types.Select(t =>
            {
                var elementType = (ElementType) t;
                var subgroup = GetSubgroup(elementType, classificationPrefix, paramNames);
                return new AssociableType(elementType, subgroup, classificationPrefix, paramNames);
            }).ToList();
        }
        
        public void SelectInstanceOfType(long typeId)
        {
            _syncSelectionEvent.Handler.Initialise(typeId, _elementService);
            _syncSelectionEvent.Event.Raise();
        }
        
        /// <inheritdoc />
        public void UpdateProperties(
            string classificationPrefix,
            Dictionary<string, List<QuavovexTypeProperty>> updates)
        {
            // The updates are handed to the handler before the event is raised, so the handler has
            // them when it runs.
            _updatePropertiesEvent.Handler.SetUpdates(classificationPrefix, updates);
            _updatePropertiesEvent.Event.Raise();
        }
        
        /// <summary>
        /// Retrieve the types of the associable model elements
        /// </summary>
        private IEnumerable<Element> GetTypesFilteredByQuavovex()
        {
            var customElementTypeFilter = _userSettings.ElementTypeFilter;

            // Instances are collected, filtered with the user's element type filter and reduced to
            // their type ids. Distinct makes each type appear once, so ten walls of two wall types
            // give two entries, and ids that resolve to no element are dropped.
            return new FilteredElementCollector(_activeDocument)
                .WhereElementIsNotElementType()
                .Where(x => x.IsAssociableElement(customElementTypeFilter))
                .Select(e => e.GetTypeId())
                .Distinct()
                .ToList()
                .Select(e => _activeDocument.GetElement(e))
                .Where(e => e != null).ToList();
        }
        
        /// <summary>
        /// Returns null for types that are not host objects or that have no compound structure. A
        /// host type whose layers resolve to no material still gets a Materials group with an empty
        /// item array.
        /// </summary>
        public AssociableTypeGroup GetSubgroup(ElementType element, string classificationPrefix, string[] paramNames)
        {
            var children = GetElementChildren(element, classificationPrefix, paramNames);
            if(children == null)
                return null;
            return new AssociableTypeGroup
            {
                Name = "Materials",
                Items = children
            };
        }

        private AssociableType[] GetElementChildren(ElementType element, string classificationPrefix, string[] paramNames)
        {
            if (element is HostObjAttributes hostObj)
            {
                var compoundStructure = hostObj.GetCompoundStructure();
                var associableTypes = compoundStructure?.GetLayers()
                    .Select(l => l.MaterialId)
                    .Distinct()
                    .Select(id =>
                    {
                        var material = _activeDocument.GetElement(id) as Material;
                        return material == null
                            ? null
                            : new AssociableType(material, classificationPrefix, paramNames);
                    })
                    .Where(m => m != null)
                    .ToArray();
                return associableTypes;
            }
            return null;
        }
    }
}
