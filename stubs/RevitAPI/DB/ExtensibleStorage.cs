// The Revit stand-in: extensible storage schemas and entities.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class Schema
    {
        private static readonly Dictionary<Guid, Schema> Registered = new Dictionary<Guid, Schema>();

        internal Schema(Guid guid, string name, IEnumerable<string> fieldNames)
        {
            GUID = guid;
            SchemaName = name;
            FieldNames = new HashSet<string>(fieldNames);
            Registered[guid] = this;
        }

        public Guid GUID { get; }
        public string SchemaName { get; }
        internal HashSet<string> FieldNames { get; }

        public static Schema Lookup(Guid guid) => Registered.TryGetValue(guid, out var schema) ? schema : null;
    }

    public class SchemaBuilder
    {
        private readonly Guid _guid;
        private readonly List<string> _fields = new List<string>();
        private string _name;

        public SchemaBuilder(Guid guid) { _guid = guid; }

        public SchemaBuilder SetSchemaName(string name)
        {
            _name = name;
            return this;
        }

        public void AddSimpleField(string fieldName, Type fieldType) => _fields.Add(fieldName);

        public void AddArrayField(string fieldName, Type elementType) => _fields.Add(fieldName);

        public Schema Finish() => new Schema(_guid, _name, _fields);
    }

    public class Entity
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Entity() { }

        public Entity(Schema schema) { Schema = schema; }

        public Schema Schema { get; }

        public bool IsValid() => Schema != null;

        public void Set<T>(string fieldName, T value)
        {
            CheckField(fieldName);
            _values[fieldName] = value;
        }

        public T Get<T>(string fieldName)
        {
            CheckField(fieldName);
            return _values.TryGetValue(fieldName, out var value) ? (T)value : default(T);
        }

        private void CheckField(string fieldName)
        {
            if (Schema == null || !Schema.FieldNames.Contains(fieldName))
                throw new ArgumentException($"The schema has no field {fieldName}.");
        }
    }
}

namespace Autodesk.Revit.DB.Analysis
{
    /// <summary>Present so that a using of this namespace compiles; the project uses no member of it.</summary>
    public enum AnalysisDisplayStyleMode { Default }
}
