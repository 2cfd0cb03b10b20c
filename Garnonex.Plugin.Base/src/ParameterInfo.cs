using Autodesk.Revit.DB;

namespace Garnonex.Plugin.Base
{
    /// <summary>
    /// A parameter to read or write: its name, value, binding kind ("Type" or "Instance"), the
    /// shared parameter group it comes from, its spec type and its parameter group.
    /// </summary>
    public class ParameterInfo
    {
        public ParameterInfo(string name, string value, string bindType, string propertySet, ForgeTypeId specType, ForgeTypeId builtInParameterGroup)
        {
            Name = name;
            Value = value;
            BindType = bindType;
            PropertySet = propertySet;
            SpecType = specType;
            BuiltInParameterGroup = builtInParameterGroup;
        }

        public string Name { get; }

        public string Value { get; set; }

        public string BindType { get; }

        public string PropertySet { get; }

        public ForgeTypeId SpecType { get; }

        public ForgeTypeId BuiltInParameterGroup { get; }
    }
}
