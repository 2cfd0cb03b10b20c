/*
 * Drives the JSON event processor end to end through PanelFixture. Each test sends an event name
 * with a payload, lets the processor handle it against the test model, and inspects the reply's
 * event_name and payload. It also checks the parameters and extensible storage written on the
 * document. Most tests first associate specification SP1 of project P1 with the document, because
 * section, product-type and model requests compare the requested project with that stored
 * association. The events cover login, project selection, association and removal, model reports,
 * selection on idle, warning items, version checks, and rejection of unknown or mismatched
 * requests.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Garnonex.Plugin.Base.ExtensibleStorage.RevitDocument;
using Garnonex.Plugin.Garnonex.Base.Scripting;
using Xunit;

namespace Garnonex.Tests
{
    public class JsonEventProcessorTests
    {
        /// <summary>
        /// A new fixture, and with it a new test model and processor, for each test instance.
        /// </summary>
        private readonly PanelFixture _panel = new PanelFixture();
        private TestModel Model => _panel.Model;
        /// <summary>
        /// The wall type's element id as a string, which is the form model_id takes in the
        /// payloads.
        /// </summary>
        private string WallTypeId => Model.WallType.Id.ToString();

        [Fact]
        public void LoginLogoutProject_AreAcknowledged_AndSelectedModelNamesTheDocument()
        {
            Assert.Equal("LoginUserSuccessInfo", (string)_panel.Send("LoginUserSuccess", new { })["event_name"]);
            Assert.Equal("Logout success", (string)_panel.Send("LogoutUserSuccess", new { })["payload"]["message"]);
            Assert.Equal("SuccessSetProjectId", (string)_panel.Send("SetProjectId", new { project_id = "P1" })["event_name"]);

            // GetSelectedModel answers with the active document's creation GUID and its file name.
            var selected = _panel.Send("GetSelectedModel", new { project_id = "P1" })["payload"];
            Assert.Equal(_panel.Guid, (string)selected["guid"]);
            Assert.Equal("Project1.rvt", (string)selected["filename"]);
        }

        [Fact]
        public void AssociateThenRemoveSpecification_StoresAndCleansUp()
        {
            var reply = _panel.Send("AssociateSpecifications", new { guid = _panel.Guid, project_id = "P1", project_name = "Tower", specification_id = "SP1" });
            Assert.Equal("SuccessAssociateSpecifications", (string)reply["event_name"]);
            // The association is read back from the document's extensible storage as a project id
            // plus a list of specification ids.
            new RevitDocumentExtensibleStorage().GetAssociation(Model.Doc, out string projectId, out var specifications);
            Assert.Equal("P1", projectId);
            Assert.Equal(new[] { "SP1" }, specifications);
            Assert.Equal("Tower", Model.Read(Model.Doc.ProjectInformation, "GarnonexSpec Project Name"));
            _panel.AssociateSection(WallTypeId);
            // The material's value is read back below under the _mtrl-suffixed parameter name,
            // which is the value the removal is expected to clear.
            Model.Write(Model.Concrete, "GarnonexSpecSpecificationID", "SP1");

            // Removing the only specification clears the stored association and deletes the
            // project-id parameter from the project information. It also empties the section id on
            // the type and the specification id on the material.
            reply = _panel.Send("RemoveAssociationSpecifications", new { guid = _panel.Guid, project_id = "P1", specification_id = "SP1" });

            Assert.Equal("SuccessRemoveAssociationSpecifications", (string)reply["event_name"]);
            new RevitDocumentExtensibleStorage().GetAssociation(Model.Doc, out projectId, out specifications);
            Assert.Null(projectId);
            Assert.Empty(specifications);
            Assert.Null(Model.Doc.ProjectInformation.LookupParameter("GarnonexSpec Project ID"));
            // The ?? "" lets the check pass whether the parameter was emptied or Read returned
            // null.
            Assert.Equal("", Model.Read(Model.WallType, "GarnonexSpecSectionID") ?? "");
            Assert.Equal("", Model.Read(Model.Concrete, "GarnonexSpecSpecificationID_mtrl") ?? "");
        }

        [Fact]
        public void SelectedTypeModel_ForSectionsAndProductTypes()
        {
            _panel.AssociateSpecification();
            // With the wall instance selected, both requests describe its type rather than the
            // instance, and they list the type's materials in order.
            Model.UiApp.ActiveUIDocument.Selection.SetElementIds(new[] { Model.Wall.Id });

            foreach (var request in new[] { "GetSpecificationsSectionsModel", "GetSpecificationsProductTypeModel" })
            {
                var model = _panel.Send(request, new { project_id = "P1", specification_id = "SP1" })["payload"];
                Assert.Equal(WallTypeId, (string)model["model_id"]);
                Assert.Equal("Basic Wall : Generic 200", (string)model["model_name"]);
                Assert.Equal(new[] { "Concrete", "Brick" }, model["materials"].Select(m => (string)m["name"]));
            }

            // When a plain element named Level 1 is selected instead, both requests answer
            // ElementNotSelected.
            var level = new Element(Model.Doc, "Level 1");
            Model.UiApp.ActiveUIDocument.Selection.SetElementIds(new[] { level.Id });
            foreach (var request in new[] { "GetSpecificationsSectionsModel", "GetSpecificationsProductTypeModel" })
                Assert.Equal("ElementNotSelected", (string)_panel.Send(request, new { project_id = "P1", specification_id = "SP1" })["event_name"]);
        }

        [Fact]
        public void AssociateThenRemoveSection()
        {
            _panel.AssociateSpecification();

            // Associating a section writes the section id and schedule name onto the wall type and
            // echoes the type's display name.
            var reply = _panel.AssociateSection(WallTypeId)["payload"];
            Assert.Equal("Basic Wall : Generic 200", (string)reply["model_name"]);
            Assert.Equal("S1", Model.Read(Model.WallType, "GarnonexSpecSectionID"));
            Assert.Equal("Finishes", Model.Read(Model.WallType, "GarnonexSpecScheduleName"));

            // Re-associating the same type with S2 reports what it replaced: the previous
            // association type, section, and the previous id, S1.
            reply = _panel.AssociateSection(WallTypeId, "S2")["payload"];
            Assert.Equal("section", (string)reply["prev_type"]);
            Assert.Equal("S1", (string)reply["prev_id"]);

            // Removal reports the section id that was in place, S2, and leaves the type's section
            // parameter without a value.
            reply = _panel.Send("RemoveAssociationSections", new { project_id = "P1", specification_id = "SP1", model_id = WallTypeId })["payload"];
            Assert.Equal("S2", (string)reply["section_id"]);
            Assert.False(Model.WallType.LookupParameter("GarnonexSpecSectionID").HasValue);
        }

        [Fact]
        public void AssociateThenRemoveProductType_OnTypeAndMaterials()
        {
            _panel.AssociateSpecification();
            // Builds the same product-type payload with only association_type varying, so the
            // element and material modes can be compared on the wall type and the Concrete
            // material.
            object ProductType(string associationType) => new
            {
                project_id = "P1", specification_id = "SP1", model_id = WallTypeId, material_id = Model.Concrete.Id.ToString(),
                product_type_id = "PT1", product_type = "Blockwork", association_type = associationType,
            };

            // Element mode writes PT1 on both the wall type and the material.
            var reply = _panel.Send("AssociateProductType", ProductType("element"));
            Assert.Equal("SuccessAssociateProductType", (string)reply["event_name"]);
            Assert.Equal("PT1", Model.Read(Model.WallType, "GarnonexSpecProductTypeID"));
            Assert.Equal("PT1", Model.Read(Model.Concrete, "GarnonexSpecProductTypeID_mtrl"));

            _panel.Send("RemoveAssociationProductType", new { project_id = "P1", specification_id = "SP1", model_id = WallTypeId, material_id = Model.Concrete.Id.ToString() });
            Assert.False(Model.WallType.LookupParameter("GarnonexSpecProductTypeID").HasValue);
            Assert.False(Model.Concrete.LookupParameter("GarnonexSpecProductTypeID_mtrl").HasValue);

            // Material mode writes PT1 only on the material. prev_type is null because the earlier
            // removal left nothing to replace.
            reply = _panel.Send("AssociateProductType", ProductType("material"));
            Assert.Null((string)reply["payload"]["prev_type"]);
            Assert.False(Model.WallType.LookupParameter("GarnonexSpecProductTypeID").HasValue);
            Assert.Equal("PT1", Model.Read(Model.Concrete, "GarnonexSpecProductTypeID_mtrl"));
        }

        [Fact]
        public void GetModel_ReportsAssociatedUnassociatedAndMismatch()
        {
            _panel.AssociateSpecification();
            _panel.AssociateSection(WallTypeId);
            // A FireRating value of 60 on the type gives the mismatch case a property to compare.
            Model.WallType.AddParameter(new Definition("FireRating"), "60");
            // Builds a section the way the page sends it, listing this document's wall type as an
            // associated element. The properties default to an empty object.
            object Section(string title, object properties = null) => new
            {
                id = "S1", name = title, code = "W1",
                schedules = new { a = new { id = "SC1", title = "Finishes" } },
                associated_models = new[] { new { guid = _panel.Guid, models = new[] { new { model_id = WallTypeId, association_type = "element", properties = properties ?? new { } } } } },
            };

            // With a matching title and no properties, the wall family counts as associated, the
            // door family as unassociated, and no issues are reported.
            var report = _panel.Send("GetModel", new { project_id = "P1", specification_id = "SP1", sections = new[] { Section("Walls") } })["payload"];
            Assert.Equal("Basic Wall", (string)report["elements"]["associated"].Single()["family"]);
            Assert.Equal("Single Door", (string)report["elements"]["unassociated"].Single()["family"]);
            Assert.Empty(report["elements"]["issues"]);

            // A title that differs from the Walls used when the section was associated yields a
            // "Parameters don't match" issue for the wall type.
            report = _panel.Send("GetModel", new { project_id = "P1", specification_id = "SP1", sections = new[] { Section("Walls (renamed)") } })["payload"];
            var issue = report["elements"]["issues"].Single();
            Assert.Equal("Parameters don't match", (string)issue["reason"]);
            Assert.Equal(WallTypeId, (string)issue["model_id"]);

            // A property value of 90 against the type's 60 yields "Details are changed" instead.
            report = _panel.Send("GetModel", new { project_id = "P1", specification_id = "SP1", sections = new[] { Section("Walls", new { FireRating = "90" }) } })["payload"];
            Assert.Equal("Details are changed", (string)report["elements"]["issues"].Single()["reason"]);

            // For P2, a project other than the associated P1, the processor gives no reply.
            Assert.Null(_panel.Send("GetModel", new { project_id = "P2", specification_id = "SP1" }));
        }

        [Fact]
        public void ViewItem_SelectsInstancesWhenTheHostIdles()
        {
            // The reply comes at once, but the selection only changes on the next Idling event
            // raised on the host.
            var reply = _panel.Send("ViewSyncItem", new { model_id = WallTypeId });
            Assert.Equal("ViewingItem", (string)reply["event_name"]);
            Assert.Empty(Model.UiApp.ActiveUIDocument.Selection.GetElementIds());

            _panel.Host.RaiseIdling(Model.UiApp);

            // After idling, the selection holds the wall instance of the requested type.
            Assert.Equal(new[] { Model.Wall.Id }, Model.UiApp.ActiveUIDocument.Selection.GetElementIds());
        }

        [Fact]
        public void UnlinkUpdateRemoveDetailAndRemoveBySharedParameters_ClearAssociations()
        {
            _panel.AssociateSpecification();
            // Each of these three requests is expected to clear the section association made just
            // before it; the request name is passed as the assertion's user message so a failure
            // shows which one.
            foreach (var request in new[] { "UnlinkWarningItem", "UpdateWarningItem", "UnlinkErrorItem" })
            {
                _panel.AssociateSection(WallTypeId);
                Assert.NotNull(_panel.Send(request, new { model_id = WallTypeId }));
                Assert.False(Model.WallType.LookupParameter("GarnonexSpecSectionID").HasValue, request);
            }

            _panel.AssociateSection(WallTypeId);
            Model.Write(Model.Brick, "GarnonexSpecSectionID", "S1");
            // RemoveAssociationDetail takes element ids and material ids. The element list also
            // holds x, which is not an id, and the test still expects both the type's and the
            // Brick material's section values to be cleared.
            _panel.Send("RemoveAssociationDetail", new { elements = new[] { WallTypeId, "x" }, materials = new[] { Model.Brick.Id.ToString() } });
            Assert.False(Model.WallType.LookupParameter("GarnonexSpecSectionID").HasValue);
            Assert.False(Model.Brick.LookupParameter("GarnonexSpecSectionID_mtrl").HasValue);

            _panel.AssociateSection(WallTypeId);
            Model.Write(Model.Brick, "GarnonexSpecSpecificationID", "SP1");
            // The payload names a shared parameter and its value. The wall type and the Brick
            // material that hold SP1 there both lose it.
            var reply = _panel.Send("RemoveItemBySharedParameters", new { GarnonexSpecSpecificationID = "SP1" });
            Assert.Equal("Removed successfully", (string)reply["payload"]["message"]);
            Assert.False(Model.WallType.LookupParameter("GarnonexSpecSpecificationID").HasValue);
            Assert.False(Model.Brick.LookupParameter("GarnonexSpecSpecificationID_mtrl").HasValue);
        }

        [Fact]
        public void VersionCheck_RepliesOnlyForNewer_AndDownloadGoesToThePanel()
        {
            // 1.3.0_7 counts as newer than the 1.2.0 that FixedVersion reports, so a reply is
            // sent. Asking about 1.2.0 itself gives no reply.
            var reply = _panel.Send("CheckPluginsVersion", new { latestVersion = "1.3.0_7", isUpdateRequired = true })["payload"];
            Assert.True((bool)reply["isUpdateRequired"]);
            Assert.Equal("1.2.0", (string)reply["pluginVersion"]);
            Assert.Null(_panel.Send("CheckPluginsVersion", new { latestVersion = "1.2.0", isUpdateRequired = true }));

            // The download request gives no reply and instead calls UpdateRequired on the panel,
            // which is the panel's only recorded call.
            Assert.Null(_panel.Send("DownloadLatestPluginsVersion", new { }));
            Assert.Equal(new[] { "UpdateRequired" }, _panel.Panel.Calls);
        }

        [Fact]
        public void Replies_ForAnotherDocumentAnotherProjectAndBadModelId()
        {
            // A GUID other than the active document's creation GUID is refused with
            // ErrorAssociateSpecifications.
            var reply = _panel.Send("AssociateSpecifications", new { guid = "other", project_id = "P1", specification_id = "SP1" });
            Assert.Equal("ErrorAssociateSpecifications", (string)reply["event_name"]);

            _panel.AssociateSpecification();
            // Once P1 is stored, associating another project is refused with a message naming the
            // stored id. Section requests for P2 are refused as being for a different document.
            reply = _panel.Send("AssociateSpecifications", new { guid = _panel.Guid, project_id = "P2", specification_id = "SP2" });
            Assert.Contains("different project id=P1", (string)reply["payload"]["message"]);
            reply = _panel.Send("AssociateSections", new { project_id = "P2", specification_id = "SP1", model_id = WallTypeId });
            Assert.Equal("Current document is different then requested.", (string)reply["payload"]["message"]);

            // A model_id that is not an element id is echoed back in the error message, while
            // ViewModelItem with id 0 throws.
            reply = _panel.AssociateSection("abc");
            Assert.Equal("Wrong model_id=abc", (string)reply["payload"]["message"]);
            Assert.Throws<System.Exception>(() => _panel.Send("ViewModelItem", new { model_id = "0" }));
        }

        [Fact]
        public void UnknownEventName_IsRejected()
        {
            // JsonEvent.Parse throws for an event name it does not know.
            Assert.ThrowsAny<System.Exception>(() => JsonEvent.Parse("{\"event_name\":\"Nope\",\"payload\":{}}"));
        }

        [Fact]
        public void SortedIdsOrTitles_IgnoresOrder()
        {
            // Comma-separated ids or titles compare equal whatever their order, and null gives an
            // empty string.
            Assert.Equal(Schedule.SortedIdsOrTitles("b,a"), Schedule.SortedIdsOrTitles("a,b"));
            Assert.Equal("", Schedule.SortedIdsOrTitles(null));
        }
    }
}
