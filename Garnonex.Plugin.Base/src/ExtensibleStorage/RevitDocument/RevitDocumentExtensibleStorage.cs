using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Garnonex.Plugin.Base.ExtensibleStorage.RevitDocument
{
    /// <summary>
    /// Keeps the document's association in one entity on its project information. Set and Clear
    /// run in transactions of their own.
    /// </summary>
    public class RevitDocumentExtensibleStorage
    {
        private readonly AssociationSchema _schema = new AssociationSchema();

        /// <summary>
        /// A document without an association gives a null project id and an empty set.
        /// </summary>
        public void GetAssociation(Document doc, out string projectId, out HashSet<string> specificationIds)
        {
            projectId = null;
            specificationIds = new HashSet<string>();
            Entity entity = doc?.ProjectInformation?.GetEntity(_schema.Create(doc));
            if (entity == null || !entity.IsValid())
            {
                return;
            }

            projectId = entity.Get<string>(AssociationSchema.ProjectIdField);
            specificationIds.UnionWith(entity.Get<IList<string>>(AssociationSchema.SpecificationIdsField) ?? new List<string>());
        }

        public void SetAssociation(Document doc, string projectId, HashSet<string> specificationIds)
        {
            var entity = new Entity(_schema.Create(doc));
            entity.Set(AssociationSchema.ProjectIdField, projectId);
            entity.Set<IList<string>>(AssociationSchema.SpecificationIdsField, specificationIds.ToList());

            using (var transaction = new Transaction(doc, "Store GarnonexSpec association"))
            {
                transaction.Start();
                doc.ProjectInformation.SetEntity(entity);
                transaction.Commit();
            }
        }

        public void ClearAssociation(Document doc)
        {
            using (var transaction = new Transaction(doc, "Remove GarnonexSpec association"))
            {
                transaction.Start();
                doc.ProjectInformation.DeleteEntity(_schema.Create(doc));
                transaction.Commit();
            }
        }
    }
}
