/*
 * Extension and helper methods that format element ids and names and convert between strings,
 * longs and Revit ElementIds.
 */
using Garnonex.Plugin.Base.Extensions;
using Autodesk.Revit.DB;

namespace selraDex.Plugin.Garnonex.Base.Scripting
{
    public static class RevitTools
    {
        public static string? model_id(this Element? elem)
        {
            return elem?.Id.ToString();
        }

        /// <summary>
        /// Joins the family name and element name with " : "; a null element gives null instead of
        /// throwing.
        /// </summary>
        public static string? model_name(this Element? elem)
        {
            if (elem == null) return null;

            var baseName = elem.GetFamilyName(elem.Document);
            var name = elem.Name;
            return baseName + " : " + name;
        }

        /// <summary>
        /// Splits on sep and keeps only tokens that parse as a long and are not zero, so "12, x,0
        /// ,34" yields ids 12 and 34; null or empty input gives an empty list.
        /// </summary>
        public static IList<ElementId> GetElementsIdsFromString(string str, char sep = ',')
        {
            var ids = new List<ElementId>();
            if (!string.IsNullOrEmpty(str))
            {
                var arr = str.Split(sep);
                foreach (var idString in arr)
                {
                    if (long.TryParse(idString.Trim(), out long idAsLong))
                    {
                        if (idAsLong == 0) continue;
                        ElementId id = Long2ElementId(idAsLong);
                        ids.Add(id);
                    }
                }
            }
            return ids;
        }

        /// <summary>
        /// True only for a writable, non-read-only, non-family document; null gives false.
        /// </summary>
        public static bool IsGarnonexCompatibleDoc(Document? doc)
        {
            if (doc is not null && !doc.IsReadOnlyFile && !doc.IsReadOnly && !doc.IsFamilyDocument)
                return true;
            return false;
        }

        public static ElementId Long2ElementId(long idAsLong)
        {
            return new ElementId(idAsLong);
        }

        public static long ElementId2Long(ElementId id)
        {
            return id.Value;
        }

        /// <summary>
        /// Text that fails to parse, or parses to zero, maps to InvalidElementId instead of an id
        /// of 0.
        /// </summary>
        public static ElementId String2ElementId(string idAsString)
        {
            if (!long.TryParse(idAsString, out long idAsLong) || idAsLong == 0)
                return ElementId.InvalidElementId;

            return Long2ElementId(idAsLong);
        }
    }
}
