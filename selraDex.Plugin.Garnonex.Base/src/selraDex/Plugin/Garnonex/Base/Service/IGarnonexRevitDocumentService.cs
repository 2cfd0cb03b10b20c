using Autodesk.Revit.DB;
using System.Collections.Generic;
using selraDex.Plugin.Garnonex.Base.Models.Association;

namespace selraDex.Plugin.Garnonex.Base.Service
{
    /// <summary>
    /// Queries and edits against the active document.
    /// </summary>
    public interface IGarnonexRevitDocumentService
    {
        void SetActiveDocument(Document document);

        // Query the document instance for system families / types.
        // Optionally filtering by a supplied list of parameter
        // names and a prefix used to denote the classification.
        ICollection<AssociableType> GetAllDocumentTypes(string? classificationPrefix = null, string[]? paramNames = null);
        void SelectInstanceOfType(long typeId);
        /// <summary>
        /// Applies the updates map, keyed by element id text, to the active document.
        /// </summary>
        void UpdateProperties(string? classificationPrefix, Dictionary<string, List<QuavovexTypeProperty>> updates);
        AssociableTypeGroup GetSubgroup(ElementType element, string? classificationPrefix = null, string[]? paramNames = null);
    }
}
