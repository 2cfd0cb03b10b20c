/*
 * Tests the element service against a TestModel. They cover lookups of types and materials that
 * match any of several parameter values, model type ids with blacklisted categories left out, and
 * material lookup that follows links to other documents. Each test writes parameter values or
 * material ids into the model, builds the service with model.ElementService(), and compares ids or
 * names. Ids are sorted by Value before comparing, so the tests do not depend on the order in
 * which the service returns elements.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Xunit;

namespace Garnonex.Tests
{
    public class ElementServiceTests
    {
        [Fact]
        public void TypesAndMaterials_MatchAnyOfSeveralValues()
        {
            // WallType and Brick get section S1 and DoorType gets product P1. The query holds both
            // pairs, so one matching pair is enough for an element to be returned.
            var model = new TestModel();
            model.Write(model.WallType, "GarnonexSpecSectionID", "S1");
            model.Write(model.DoorType, "GarnonexSpecProductTypeID", "P1");
            model.Write(model.Brick, "GarnonexSpecSectionID", "S1");
            var service = model.ElementService();
            var query = new Dictionary<string, string> { ["GarnonexSpecSectionID"] = "S1", ["GarnonexSpecProductTypeID"] = "P1" };

            var types = service.GetTypeElementsMatchingAnyParameterValue(model.Doc, query);
            var materials = service.GetMaterialsMatchingAnyParameterValue(model.Doc, query);

            Assert.Equal(new[] { model.WallType.Id, model.DoorType.Id }, types.Select(t => t.Id).OrderBy(i => i.Value));
            Assert.Equal(new[] { model.Brick.Id }, materials.Select(m => m.Id));
        }

        [Fact]
        public void ModelTypeIds_LeaveOutBlacklistedCategories()
        {
            var model = new TestModel();

            var ids = model.ElementService().GetAllModelTypesIds(model.Doc);

            // Only the two type ids are expected, so any type in a blacklisted category must be
            // left out of the result.
            Assert.Equal(new[] { model.WallType.Id, model.DoorType.Id }.OrderBy(i => i.Value), ids.OrderBy(i => i.Value));
        }

        [Fact]
        public void Materials_OfElementAndCompoundStructure_AndFromLinkedDocument()
        {
            var model = new TestModel();
            // Steel exists only in the linked document. The RevitLinkType created in the host with
            // the same path is what links that document.
            var linked = new Document(model.App, "Structure", "/models/Structure.rvt");
            var steel = new Material(linked, "Steel");
            new RevitLinkType(model.Doc, "/models/Structure.rvt");
            // The door type refers to a material that only the linked document holds.
            model.DoorType.MaterialIds.Add(steel.Id);
            model.WallType.MaterialIds.Add(model.Brick.Id);
            var service = model.ElementService();

            Assert.Equal(new[] { "Brick", "Concrete" }, service.GetMaterials(model.Doc, model.WallType).Select(m => m.Name));
            Assert.Equal(new[] { "Steel" }, service.GetMaterials(model.Doc, model.DoorType).Select(m => m.Name));
        }

        [Fact]
        public void Materials_FoundDeepInTheLinkTree_AreKept_AndIdsNoDocumentHoldsAreSkipped()
        {
            var model = new TestModel();
            Document Linked(string title, Document host)
            {
                var linked = new Document(model.App, title, "/models/" + title + ".rvt");
                new RevitLinkType(host, linked.PathName);
                return linked;
            }
            // The link tree is host to A and B, A to C and D, and C to E. Steel sits in E, three
            // links below the host.
            var a = Linked("A", model.Doc);
            Linked("B", model.Doc);
            var c = Linked("C", a);
            Linked("D", a);
            var steel = new Material(Linked("E", c), "Steel");
            // The second id is one that no document holds, and the test expects the lookup to skip
            // it rather than fail.
            model.DoorType.MaterialIds.AddRange(new[] { steel.Id, new ElementId(999999999) });

            Assert.Equal(new[] { "Steel" }, model.ElementService().GetMaterials(model.Doc, model.DoorType).Select(m => m.Name));
        }
    }
}
