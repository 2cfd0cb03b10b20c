/*
 * Queries a Revit document, and optionally its open linked documents, for elements, types,
 * materials and the current selection. Most queries call GetAllDocuments, collect from each
 * document separately and concatenate the results in document order. Whether links are included is
 * read from PluginSettings.ProccessLinkedDocuments on every call. GetLinkedDocuments reads the
 * RevitLinkType references of a document and matches them by path against the documents open in
 * the application. GetMaterials searches links only on demand, recursing through nested links for
 * material ids the given document cannot resolve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garnonex.Plugin.Base.Application.Settings;
using Garnonex.Plugin.Base.Application.UserSettings;
using Garnonex.Plugin.Base.Extensions;
using Garnonex.Plugin.Base.Filtering;
using Garnonex.Plugin.Base.Interfaces;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Garnonex.Plugin.Base.Services
{
    public class ElementService : IElementService
    {
        private readonly IUserSettings _userSettings;
        private readonly PluginSettings _pluginSettings;

        public ElementService(IUserSettings userSettings, PluginSettings pluginSettings)
        {
            _userSettings = userSettings;
            _pluginSettings = pluginSettings;
        }

        public virtual Element GetElementById(Document document, ElementId elementId)
        {
            return document.GetElement(elementId);
        }

        /// <summary>
        /// Only the first id of the selection is used, so the rest of a multiple selection is
        /// ignored; an empty selection gives null.
        /// </summary>
        public Element GetSelection(UIDocument uiDoc)
        {
            var selectionIds = uiDoc.Selection.GetElementIds();
            if (selectionIds != null && selectionIds.Count > 0)
            {
                var firstSelection = selectionIds.First();

                return GetElementById(uiDoc.Document, firstSelection);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns only the first selected id; on an empty selection FirstOrDefault yields null, so
        /// callers see null for an empty and for a null selection alike.
        /// </summary>
        public ElementId GetSelectionIds(UIDocument uiDoc)
        {
            var selectionIds = uiDoc.Selection.GetElementIds();
            if (selectionIds!=null)
            {
                return selectionIds.FirstOrDefault();
            }
            
            return null;
            
        }

        /// <summary>
        /// Keeps instances of class T and excludes element types.
        /// </summary>
        public virtual IList<T> GetFilteredElements<T>(Document doc)
        {
            var ret = new List<T>();
            var docs = GetAllDocuments(doc, _pluginSettings.ProccessLinkedDocuments);
            foreach (var exDoc in docs)
            {
                var collector = new FilteredElementCollector(exDoc)
                    .OfClass(typeof(T))
                    .WhereElementIsNotElementType()
                    .ToElements()
                    .Cast<T>().ToList();

                ret.AddRange(collector);
            }

            return ret;
        }

        /// <summary>
        /// Unlike GetFilteredElements, element types are not excluded; an element of class T is
        /// kept only when the shared parameter named "BIMObjectName" is applicable to it.
        /// </summary>
        public virtual IList<T> GetSourceElements<T>(Document doc)
        {
            var ret = new List<T>();
            var docs = GetAllDocuments(doc, _pluginSettings.ProccessLinkedDocuments);
            foreach (var exDoc in docs)
            {
                var existingDocumentCollector = new FilteredElementCollector(exDoc);
                var filterRule = ParameterFilterRuleFactory.CreateSharedParameterApplicableRule("BIMObjectName");

                var collector = existingDocumentCollector
                    .OfClass(typeof(T))
                    .WherePasses(new ElementParameterFilter(filterRule))
                    .ToElements()
                    .Cast<T>().ToList();

                ret.AddRange(collector);
            }

            return ret;
        }

        /// <summary>
        /// A type is kept when at least one name/value pair matches its string parameter of that
        /// name and it passes IsAssociableElement with the user's ElementTypeFilter; with {"Code":
        /// "A1", "Group": "G"} a type whose "Group" reads "G" is kept even if "Code" differs, and
        /// an empty dictionary keeps nothing.
        /// </summary>
        public virtual IList<Element> GetTypeElementsMatchingAnyParameterValue(Document doc,
            Dictionary<string, string> paramName2Value)
        {
            var ret = new List<Element>();
            Func<Element, bool> matching = (elem) =>
            {
                foreach (var kvp in paramName2Value)
                {
                    // A missing parameter yields null through the null-conditional, which equals
                    // only a null dictionary value; AsString gives null for parameters not stored
                    // as strings.
                    if (elem.LookupParameter(kvp.Key)?.AsString() == kvp.Value)
                    {
                        return true;
                    }
                }

                return false;
            };
            var customElementTypeFilter = _userSettings.ElementTypeFilter;
            var docs = GetAllDocuments(doc, _pluginSettings.ProccessLinkedDocuments);
            foreach (var exDoc in docs)
            {
                var collector = new FilteredElementCollector(exDoc)
                    .OfClass(typeof(ElementType))
                    .Where(elem => matching(elem))
                    .Where(e => e.IsAssociableElement(customElementTypeFilter))
                    .ToList();

                ret.AddRange(collector);
            }

            return ret;
        }

        /// <summary>
        /// Uses the same any-pair matching as for element types, but over materials and without the
        /// user's type filter.
        /// </summary>
        public virtual IList<Element> GetMaterialsMatchingAnyParameterValue(Document doc,
            Dictionary<string, string> paramName2Value)
        {
            var ret = new List<Element>();
            Func<Element, bool> matching = (elem) =>
            {
                foreach (var kvp in paramName2Value)
                {
                    // Each key gets the suffix "_mtrl", so the key "Code" is looked up as the
                    // material parameter "Code_mtrl".
                    if (elem.LookupParameter(kvp.Key + "_mtrl")?.AsString() == kvp.Value)
                    {
                        return true;
                    }
                }

                return false;
            };
            var docs = GetAllDocuments(doc, _pluginSettings.ProccessLinkedDocuments);
            foreach (var exDoc in docs)
            {
                var collector = new FilteredElementCollector(exDoc)
                    .OfClass(typeof(Material))
                    .Where(elem => matching(elem))
                    .ToList();

                ret.AddRange(collector);
            }

            return ret;
        }

        /// <summary>
        /// Gathers the type ids actually used by instances that pass the user's type filter, not
        /// every type defined in the documents.
        /// </summary>
        public virtual HashSet<ElementId> GetAllModelTypesIds(Document doc)
        {
            var customElementTypeFilter = _userSettings.ElementTypeFilter;
            HashSet<ElementId> ret = new HashSet<ElementId>();
            var docs = GetAllDocuments(doc, _pluginSettings.ProccessLinkedDocuments);
            foreach (var exDoc in docs)
            {
                // get all elements types ids from all elements
                new FilteredElementCollector(exDoc)
                    .WhereElementIsNotElementType()
                    .Where(e => e.IsAssociableElement(customElementTypeFilter))
                    .Select(e => e.GetTypeId())
                    .Distinct()
                    .ToList()
                    // Get the actual Revit element for each type id
                    .Select(e => exDoc.GetElement(e))
                    .Where(e => e != null)
                    .ToList()
                    .ForEach(x => { ret.Add(x.Id); });
            }

            return ret;
        }

        /// <summary>
        /// Picks the name by element kind: family name for family instances, category name for host
        /// objects and materials, the element's own name otherwise; null gives "".
        /// </summary>
        public virtual string GetFamilyName(Element item)
        {
            if (item == null) return "";
            try
            {
                if (item is FamilyInstance)
                {
                    return ((FamilyInstance)item).Symbol.Family.Name;
                }
                else if (item is HostObject)
                {
                    return item.Category.Name;
                }
                else if (item is Material)
                {
                    // Return  Material category
                    return item.Category.Name;
                }
                else
                {
                    return item.Name;
                }
            }
            catch (Exception)
            {
                // Use standard name as fallback
                return item.Name;
            }
        }

        /// <summary>
        /// Collects the distinct materials of an element: first its non-paint material ids,
        /// resolved in doc and otherwise in linked documents, then for host types the materials of
        /// their compound structure layers, resolved in doc only. A null element gives an empty
        /// list.
        /// </summary>
        public List<Material> GetMaterials(Document doc, Element parentElement)
        {
            var ret = new List<Material>();
            if (parentElement == null)
            {
                return ret;
            }

            HashSet<ElementId> materialIds = new HashSet<ElementId>();

            //check material ids. first check on this doc, then on linked.
            foreach (ElementId matId in parentElement.GetMaterialIds(false).ToList())
            {
                Element material = doc.GetElement(matId);
                if (material == null)
                {
                    // The links are fetched again for each id doc cannot resolve; each linked
                    // document is tried directly, then its own links recursively.
                    var allDocs = GetLinkedDocuments(doc);
                    // Titles of documents already searched for this id, shared by all recursive
                    // calls from this loop.
                    List<string> titles = new List<string>();
                    
                    foreach (var linkedDoc in allDocs)
                    {
                        material = linkedDoc.GetElement(matId);   
                        if (material != null)
                        {
                            break;
                        }
                        material = RecurseThroughChildren(linkedDoc, matId, titles);
                        if (material != null)
                        {
                            break;
                        }
                    }

                    
                }
                // An id that no document holds is skipped.
                if (material != null && !materialIds.Contains(material.Id))
                {
                    // Keeps the result free of duplicates when several ids resolve to the same
                    // material.
                    materialIds.Add(material.Id);
                    ret.Add((Material)material);
                }
            }

            // wall materials
            var comp = (parentElement as HostObjAttributes)?.GetCompoundStructure();
            if (comp != null)
            {
                foreach (var layer in comp.GetLayers())
                {
                    var layerMatId = layer.MaterialId;
                    // The layer id is recorded before the lookup, so an id that resolves to
                    // nothing, as for a layer without a material, is tried once only, and an id
                    // already found above is skipped.
                    if (!materialIds.Contains(layerMatId))
                    {
                        materialIds.Add(layerMatId);
                        var mat = doc.GetElement(layerMatId);
                        if (mat != null)
                        {
                            ret.Add((Material)mat);
                        }
                    }
                }
            }

            return ret;
        }

        public virtual double GetMaterialVolume(Element eleInfo, Material mat)
        {
            // Either argument null gives 0; otherwise the volume is in Revit internal units.
            if (mat == null || eleInfo == null)
                return 0;
            return eleInfo.GetMaterialVolume(mat.Id);
        }

        public virtual double GetMaterialArea(Element eleInfo, Material mat)
        {
            if (mat == null || eleInfo == null)
                return 0;
            // false requests the material's own area, not its painted area.
            return eleInfo.GetMaterialArea(mat.Id, false);
        }

        public virtual Parameter GetBuiltInParameter(Element eleInfo, BuiltInParameter builtInParam)
        {
            return eleInfo.get_Parameter(builtInParam);
        }

        /// <summary>
        /// Depth-first search of the links of parentDoc for the given id; a document is searched
        /// only if its title is not yet in titles, and its title is added before recursing, so
        /// recursion ends even when links refer back to each other. Returns the first element
        /// found, or null.
        /// </summary>
        private Element RecurseThroughChildren(Document parentDoc, ElementId id, List<string> titles)
        {
            var docs = GetLinkedDocuments(parentDoc);
            Element ret = null;
            if (docs != null)
            {
                if (docs.Count() > 0)
                {
                    foreach (var doc in docs)
                    {
                        if (!titles.Contains(doc.Title))
                        {
                            ret = doc.GetElement(id);
                            titles.Add(doc.Title);
                            if (ret != null)
                            {
                                break;
                            }
                            ret = RecurseThroughChildren(doc, id, titles);
                            if (ret != null)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// The root document always comes first; linked documents follow only when
        /// getLinkedDocuments is true.
        /// </summary>
        private List<Document> GetAllDocuments(Document rootDoc, bool getLinkedDocuments)
        {
            var docs = new List<Document>();
            docs.Add(rootDoc);

            if (getLinkedDocuments)
            {
                foreach (var doc in GetLinkedDocuments(rootDoc))
                {
                    docs.Add(doc);
                }
            }

            return docs;
        }


        /// <summary>
        /// Only links that are open in the application are returned, matched by exact equality
        /// between a link's user-visible absolute path and an open document's PathName.
        /// </summary>
        private IEnumerable<Document> GetLinkedDocuments(Document doc)
        {
            var linkRefs = GetLinkedFileReferences(doc);
            var linkedFileNames = linkRefs.Select(x => ModelPathUtils.ConvertModelPathToUserVisiblePath(x.GetAbsolutePath())).ToList();
            
            // The Where is deferred, so the open documents are matched again each time the result
            // is enumerated.
            return doc.Application.Documents.Cast<Document>().Where(d => linkedFileNames.Any(fileName => d.PathName.Equals(fileName)));
        }
        private IEnumerable<ExternalFileReference> GetLinkedFileReferences(Document doc)
        {
            var collector = new FilteredElementCollector(doc);
            return collector.OfClass(typeof(RevitLinkType)).Select(x => x.GetExternalFileReference()).ToList();
        }
        
        /// <summary>
        /// Searches doc only; linked documents are not included.
        /// </summary>
        public List<FamilyInstance> GetFamilyInstancesForSymbol(Document doc, FamilySymbol withSymbol)
        {
            var collector = new FilteredElementCollector(doc)
                .WherePasses(new FamilyInstanceFilter(doc, withSymbol.Id))
                .Cast<FamilyInstance>();

            return collector.ToList();
        }
    }
}
