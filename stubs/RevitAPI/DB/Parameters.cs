// The Revit stand-in: parameters, definitions, bindings and the shared parameter file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum StorageType { None, Integer, Double, String, ElementId }

    public class ForgeTypeId
    {
        public ForgeTypeId(string typeId) { TypeId = typeId; }

        public string TypeId { get; }

        public override bool Equals(object obj) => obj is ForgeTypeId other && other.TypeId == TypeId;
        public override int GetHashCode() => TypeId?.GetHashCode() ?? 0;
        public override string ToString() => TypeId;

        public static bool operator ==(ForgeTypeId a, ForgeTypeId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ForgeTypeId a, ForgeTypeId b) => !(a == b);
    }

    public static class SpecTypeId
    {
        public static class String
        {
            public static ForgeTypeId Text { get; } = new ForgeTypeId("autodesk.spec:spec.string-2.0.0");
            public static ForgeTypeId MultilineText { get; } = new ForgeTypeId("autodesk.spec.string:multilineText-1.0.0");
            public static ForgeTypeId Url { get; } = new ForgeTypeId("autodesk.spec.string:url-2.0.0");
        }

        public static class Boolean
        {
            public static ForgeTypeId YesNo { get; } = new ForgeTypeId("autodesk.spec:spec.bool-1.0.0");
        }

        public static ForgeTypeId Length { get; } = new ForgeTypeId("autodesk.spec.aec:length-2.0.0");
        public static ForgeTypeId Weight { get; } = new ForgeTypeId("autodesk.spec.aec.structural:weight-2.0.0");
        public static ForgeTypeId Volume { get; } = new ForgeTypeId("autodesk.spec.aec:volume-2.0.0");
        public static ForgeTypeId Time { get; } = new ForgeTypeId("autodesk.spec.aec:time-2.0.0");
        public static ForgeTypeId Number { get; } = new ForgeTypeId("autodesk.spec.aec:number-2.0.0");
        public static ForgeTypeId Mass { get; } = new ForgeTypeId("autodesk.spec.aec.structural:mass-2.0.0");
        public static ForgeTypeId Area { get; } = new ForgeTypeId("autodesk.spec.aec:area-2.0.0");
        public static ForgeTypeId Custom { get; } = new ForgeTypeId("autodesk.spec:custom-1.0.0");
    }

    public static class GroupTypeId
    {
        public static ForgeTypeId General { get; } = new ForgeTypeId("autodesk.parameter.group:general-1.0.0");
        public static ForgeTypeId Geometry { get; } = new ForgeTypeId("autodesk.parameter.group:geometry-1.0.0");
        public static ForgeTypeId StructuralSectionGeometry { get; } = new ForgeTypeId("autodesk.parameter.group:structuralSectionGeometry-1.0.0");
    }

    public static class UnitUtils
    {
        private const double FeetToMetres = 0.3048;

        /// <summary>Internal units are feet; lengths, areas and volumes come out in metric units.</summary>
        public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId)
        {
            if (unitTypeId == SpecTypeId.Length) return value * FeetToMetres;
            if (unitTypeId == SpecTypeId.Area) return value * FeetToMetres * FeetToMetres;
            if (unitTypeId == SpecTypeId.Volume) return value * FeetToMetres * FeetToMetres * FeetToMetres;
            return value;
        }
    }

    public class Definition
    {
        public Definition(string name, ForgeTypeId specTypeId = null, ForgeTypeId groupTypeId = null)
        {
            Name = name;
            SpecTypeId = specTypeId ?? DB.SpecTypeId.String.Text;
            GroupTypeId = groupTypeId ?? DB.GroupTypeId.General;
        }

        public string Name { get; }
        public ForgeTypeId SpecTypeId { get; }
        internal ForgeTypeId GroupTypeId { get; set; }

        public ForgeTypeId GetGroupTypeId() => GroupTypeId;

        internal StorageType StorageType
        {
            get
            {
                if (SpecTypeId == DB.SpecTypeId.String.Text || SpecTypeId == DB.SpecTypeId.String.MultilineText || SpecTypeId == DB.SpecTypeId.String.Url)
                    return StorageType.String;
                if (SpecTypeId == DB.SpecTypeId.Boolean.YesNo) return StorageType.Integer;
                return StorageType.Double;
            }
        }
    }

    public class ExternalDefinition : Definition
    {
        public ExternalDefinition(string name, Guid guid, ForgeTypeId specTypeId = null) : base(name, specTypeId)
        {
            GUID = guid;
        }

        public Guid GUID { get; }
        public bool HideWhenNoValue { get; set; }
    }

    public class ExternalDefinitionCreationOptions
    {
        public ExternalDefinitionCreationOptions(string name, ForgeTypeId dataType)
        {
            Name = name;
            Type = dataType;
        }

        public string Name { get; }
        public ForgeTypeId Type { get; }
        public bool HideWhenNoValue { get; set; }
    }

    public class Parameter
    {
        private object _value;

        internal Parameter(Element element, Definition definition)
        {
            Element = element;
            Definition = definition;
        }

        public Element Element { get; }
        public Definition Definition { get; }
        public bool IsReadOnly { get; set; }
        public StorageType StorageType => Definition.StorageType;
        public bool HasValue => _value != null;

        /// <summary>Throws for a parameter that is not shared, as Revit does.</summary>
        public Guid GUID => Definition is ExternalDefinition external
            ? external.GUID
            : throw new InvalidOperationException("The parameter is not a shared parameter.");

        public string AsString() => StorageType == StorageType.String ? (string)_value : null;
        public int AsInteger() => _value is int i ? i : 0;
        public double AsDouble() => _value is double d ? d : 0;
        public ElementId AsElementId() => _value as ElementId ?? ElementId.InvalidElementId;

        /// <summary>
        /// This stub gives the raw internal value, a double printed in the current culture with no
        /// unit symbol. Revit formats the value in the document's display units.
        /// </summary>
        public string AsValueString()
        {
            if (_value == null) return null;
            return _value is double d ? d.ToString(CultureInfo.CurrentCulture) : _value.ToString();
        }

        public bool Set(string value) => Write(StorageType.String, value);
        public bool Set(int value) => Write(StorageType.Integer, value);
        public bool Set(double value) => Write(StorageType.Double, value);
        public bool Set(ElementId value) => Write(StorageType.ElementId, value);

        /// <summary>
        /// This stub parses a plain number in the current culture and stores it as given. Revit
        /// reads the string in the document's display units and converts it to internal units.
        /// </summary>
        public bool SetValueString(string valueString)
        {
            CheckWritable();
            if (StorageType == StorageType.String) { _value = valueString; return true; }
            if (StorageType == StorageType.Integer && int.TryParse(valueString, out var i)) { _value = i; return true; }
            if (StorageType == StorageType.Double && double.TryParse(valueString, out var d)) { _value = d; return true; }
            return false;
        }

        public bool ClearValue()
        {
            CheckWritable();
            _value = null;
            return true;
        }

        internal void Store(object value) => _value = value;
        internal object Value => _value;

        private bool Write(StorageType storageType, object value)
        {
            CheckWritable();
            if (storageType != StorageType)
                throw new ArgumentException($"The parameter {Definition.Name} does not store {storageType}.");
            _value = value;
            return true;
        }

        private void CheckWritable()
        {
            Element.Document.CheckModifiable();
            if (IsReadOnly) throw new InvalidOperationException($"The parameter {Definition.Name} is read-only.");
        }
    }

    public abstract class Binding
    {
    }

    public abstract class ElementBinding : Binding
    {
        protected ElementBinding(CategorySet categories) { Categories = categories ?? new CategorySet(); }

        public CategorySet Categories { get; set; }
    }

    /// <summary>Binds a shared parameter to the element types of its categories.</summary>
    public class TypeBinding : ElementBinding
    {
        public TypeBinding(CategorySet categories) : base(categories) { }
    }

    /// <summary>Binds a shared parameter to the elements (not types) of its categories.</summary>
    public class InstanceBinding : ElementBinding
    {
        public InstanceBinding(CategorySet categories) : base(categories) { }
    }

    /// <summary>The document's shared parameter bindings, one per definition name.</summary>
    public class BindingMap
    {
        private readonly Document _document;
        private readonly Dictionary<string, KeyValuePair<Definition, Binding>> _map = new Dictionary<string, KeyValuePair<Definition, Binding>>();

        internal BindingMap(Document document) { _document = document; }

        internal IEnumerable<KeyValuePair<Definition, Binding>> Bound => _map.Values.ToList();

        public Binding this[Definition key] => _map.TryGetValue(key.Name, out var pair) ? pair.Value : null;

        public bool Insert(Definition key, Binding item, ForgeTypeId groupTypeId)
        {
            _document.CheckModifiable();
            if (_map.ContainsKey(key.Name)) return false;
            key.GroupTypeId = groupTypeId;
            _map[key.Name] = new KeyValuePair<Definition, Binding>(key, item);
            return true;
        }

        public bool ReInsert(Definition key, Binding item, ForgeTypeId groupTypeId)
        {
            _document.CheckModifiable();
            var definition = _map.TryGetValue(key.Name, out var pair) ? pair.Key : key;
            definition.GroupTypeId = groupTypeId;
            _map[key.Name] = new KeyValuePair<Definition, Binding>(definition, item);
            return true;
        }

        public bool Remove(Definition key)
        {
            _document.CheckModifiable();
            return _map.Remove(key.Name);
        }
    }

    public class DefinitionFile
    {
        internal DefinitionFile(string filename, DefinitionGroups groups)
        {
            Filename = filename;
            Groups = groups;
        }

        public string Filename { get; }
        public DefinitionGroups Groups { get; }

        /// <summary>
        /// Reads Revit's tab-separated shared parameter file: *GROUP/GROUP lines name the groups,
        /// *PARAM/PARAM lines the parameters (GUID, NAME, DATATYPE, DATACATEGORY, GROUP, ...).
        /// </summary>
        internal static DefinitionFile Parse(string filename, IEnumerable<string> lines)
        {
            var groups = new DefinitionGroups();
            var groupsById = new Dictionary<string, DefinitionGroup>();
            string[] groupColumns = null, paramColumns = null;
            foreach (var line in lines)
            {
                var cells = line.Split('\t');
                switch (cells[0])
                {
                    case "*GROUP": groupColumns = cells; break;
                    case "*PARAM": paramColumns = cells; break;
                    case "GROUP":
                        var group = new DefinitionGroup(Cell(cells, groupColumns, "NAME"));
                        groupsById[Cell(cells, groupColumns, "ID")] = group;
                        groups.Add(group);
                        break;
                    case "PARAM":
                        var owner = groupsById[Cell(cells, paramColumns, "GROUP")];
                        owner.Definitions.Add(new ExternalDefinition(
                            Cell(cells, paramColumns, "NAME"),
                            Guid.Parse(Cell(cells, paramColumns, "GUID")),
                            SpecFromDataType(Cell(cells, paramColumns, "DATATYPE"))));
                        break;
                }
            }
            return new DefinitionFile(filename, groups);
        }

        private static string Cell(string[] cells, string[] columns, string column)
        {
            int index = Array.IndexOf(columns, column);
            return index >= 0 && index < cells.Length ? cells[index] : "";
        }

        /// <summary>
        /// Any other DATATYPE, INTEGER included, falls back to Number in this stub and is stored as
        /// a double. Revit keeps each data type and stores INTEGER parameters as integers.
        /// </summary>
        private static ForgeTypeId SpecFromDataType(string dataType)
        {
            switch (dataType)
            {
                case "TEXT": return SpecTypeId.String.Text;
                case "MULTILINETEXT": return SpecTypeId.String.MultilineText;
                case "URL": return SpecTypeId.String.Url;
                case "YESNO": return SpecTypeId.Boolean.YesNo;
                case "LENGTH": return SpecTypeId.Length;
                case "AREA": return SpecTypeId.Area;
                case "VOLUME": return SpecTypeId.Volume;
                default: return SpecTypeId.Number;
            }
        }
    }

    public class DefinitionGroups : IEnumerable<DefinitionGroup>
    {
        private readonly List<DefinitionGroup> _groups = new List<DefinitionGroup>();

        public DefinitionGroup this[string name] => _groups.FirstOrDefault(g => g.Name == name);

        internal void Add(DefinitionGroup group) => _groups.Add(group);
        public IEnumerator<DefinitionGroup> GetEnumerator() => _groups.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DefinitionGroup
    {
        internal DefinitionGroup(string name) { Name = name; }

        public string Name { get; }
        public Definitions Definitions { get; } = new Definitions();
    }

    public class Definitions : IEnumerable<Definition>
    {
        private readonly List<Definition> _definitions = new List<Definition>();

        public Definition this[string name] => _definitions.FirstOrDefault(d => d.Name == name);

        /// <summary>
        /// The new definition stays in memory in this stub. Revit also writes it to the shared
        /// parameter file.
        /// </summary>
        public Definition Create(ExternalDefinitionCreationOptions options)
        {
            var definition = new ExternalDefinition(options.Name, Guid.NewGuid(), options.Type) { HideWhenNoValue = options.HideWhenNoValue };
            Add(definition);
            return definition;
        }

        internal void Add(Definition definition) => _definitions.Add(definition);
        public IEnumerator<Definition> GetEnumerator() => _definitions.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
