using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Garnonex.Plugin.Base.ExtensibleStorage.RevitDocument
{
    /// <summary>
    /// The document's association: the project id and the ids of its specifications.
    /// </summary>
    public class AssociationSchema : IExtensibleStorageSchema
    {
        public const string ProjectIdField = "ProjectId";
        public const string SpecificationIdsField = "SpecificationIds";

        public Guid Id { get; } = new Guid("6f0d2c55-3b8e-4a61-9d2f-8c7e41a0b9d3");

        public Schema Create(Document doc)
        {
            Schema schema = Schema.Lookup(Id);
            if (schema != null)
            {
                return schema;
            }

            var builder = new SchemaBuilder(Id);
            builder.SetSchemaName("GarnonexSpecAssociation");
            builder.AddSimpleField(ProjectIdField, typeof(string));
            builder.AddArrayField(SpecificationIdsField, typeof(string));
            return builder.Finish();
        }
    }
}
