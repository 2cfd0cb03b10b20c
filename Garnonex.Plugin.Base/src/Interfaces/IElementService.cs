/*
 * Contract for querying a Revit document: looking up an element by id, reading the current
 * selection, listing elements by type or by matching parameter values, and reading family names,
 * materials and per-material volume and area. Each selection method returns one element or one id
 * rather than a collection.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Garnonex.Plugin.Base.Interfaces
{
    public interface IElementService
    {
        Element GetElementById(Document document, ElementId elementId);

        Element GetSelection(UIDocument uiDoc);

        ElementId GetSelectionIds(UIDocument uiDoc);

        IList<T> GetFilteredElements<T>(Document doc);

        IList<T> GetSourceElements<T>(Document doc);

        IList<Element> GetTypeElementsMatchingAnyParameterValue(
            Document doc,
            Dictionary<string, string> paramName2Value);

        IList<Element> GetMaterialsMatchingAnyParameterValue(Document doc, Dictionary<string, string> paramName2Value);

        string GetFamilyName(Element item);

        List<Material> GetMaterials(Document doc, Element parentElement);

        double GetMaterialVolume(Element eleInfo, Material mat);

        double GetMaterialArea(Element eleInfo, Material mat);

        Parameter GetBuiltInParameter(Element eleInfo, BuiltInParameter builtInParam);

        List<FamilyInstance> GetFamilyInstancesForSymbol(Document doc, FamilySymbol withSymbol);

        /// <summary>
        /// Returns a set, so each type id appears at most once.
        /// </summary>
        HashSet<ElementId> GetAllModelTypesIds(Document doc);
    }
}
