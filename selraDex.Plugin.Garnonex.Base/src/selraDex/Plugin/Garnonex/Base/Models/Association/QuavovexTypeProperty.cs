/*
 * Holds one name and value pair for a property update, and maps the two Garnonex pseudo-names onto
 * prefixed parameter names.
 */
namespace selraDex.Plugin.Garnonex.Base.Models.Association
{
    public class QuavovexTypeProperty
    {
        public string Name { get; set; }
        public string Value { get; set; }


        public static QuavovexTypeProperty Create(string name, string value)
        {
            return new QuavovexTypeProperty { Name = name, Value = value };
        }

        public override string ToString()
        {
            return $"{Name} - {Value}";
        }

        /// <summary>
        /// Matching is exact and case-sensitive: prefix "Cls" turns "QUAVOVEXGarnonexTitle" into
        /// "ClsTitle", and a null prefix yields just "Title".
        /// </summary>
        public static string GetParameterName(string name, string classificationPrefix)
        {
            if (name == "QUAVOVEXGarnonexTitle")
                return classificationPrefix + "Title";

            if (name == "QUAVOVEXGarnonexCode")
                return classificationPrefix + "Code";

            return name;
        }
    }

}
