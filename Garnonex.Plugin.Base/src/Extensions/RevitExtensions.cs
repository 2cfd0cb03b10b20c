using Autodesk.Revit.DB;
using Garnonex.Plugin.Base.Filtering;

namespace Garnonex.Plugin.Base.Extensions
{
    public static class RevitExtensions
    {
        /// <summary>
        /// True for an element, or element type, of a model category that is not blacklisted.
        /// </summary>
        public static bool IsAssociableElement(this Element element, ElementTypeFilter filter)
        {
            Category category = element?.Category;
            if (category == null || category.CategoryType != CategoryType.Model)
            {
                return false;
            }
            return filter == null || !filter.BlackList.Contains(category.Name);
        }

        /// <summary>
        /// The family part of the "family : type" model name.
        /// </summary>
        public static string GetFamilyName(this Element element, Document document)
        {
            if (element is ElementType elementType)
            {
                return elementType.FamilyName;
            }
            if (document.GetElement(element.GetTypeId()) is ElementType type)
            {
                return type.FamilyName;
            }
            return element.Name;
        }

        /// <summary>
        /// The document's guid as text, which the panel sends back with its requests.
        /// </summary>
        public static string Id(this Document document)
        {
            return document.CreationGUID.ToString();
        }
    }
}
