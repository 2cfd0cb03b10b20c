/*
 * Checks the Revit-side pieces that feed the web panel: the application controller turning
 * document, view and idling events into document and selection states; classification properties
 * written on the next idle; listing document types with their materials; precedence and partial
 * writes in association state; and the debug console. The controller test wires the selection and
 * save watchers to the fixture's host and records what reaches the scripting service.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Garnonex.Plugin.Base.Panels.State;
using Garnonex.Plugin.Base.Services;
using Garnonex.Plugin.Chorus.Base.Service;
using selraDex.Plugin.Garnonex.Base.Controllers;
using selraDex.Plugin.Garnonex.Base.Models;
using selraDex.Plugin.Garnonex.Base.Models.Association;
using selraDex.Plugin.Garnonex.Base.Scripting;
using selraDex.Plugin.Garnonex.Base.Service;
using selraDex.Plugin.Garnonex.Base.UI;
using Xunit;

namespace Garnonex.Tests
{
    public class PanelSideTests
    {
        [Fact]
        public void Controller_FollowsDocumentsAndSelection()
        {
            var panel = new PanelFixture();
            var model = panel.Model;
            var scripting = new RecordingScripting();
            var selectionWatch = new SelectionWatchService(model.ElementService());
            var saveWatch = new SaveWatchService();
            selectionWatch.Setup(panel.Host);
            saveWatch.Setup(panel.Host);
            // The controller instance is not kept. The test sees its effect only through the
            // states pushed to RecordingScripting.
            new GarnonexRevitApplicationController(panel.Host, panel.Documents, scripting, new FixedUserSettings(), saveWatch, selectionWatch);
            // A family document and a read-only project give the two warning cases.
            var family = new Document(model.App, "Door.rfa", "", true);
            var readOnly = new Document(model.App, "Archive", "/models/Archive.rvt") { IsReadOnlyFile = true };

            panel.Host.ControlledApplication.RaiseDocumentOpened(model.Doc);
            panel.Host.ControlledApplication.RaiseDocumentCreated(family);
            panel.Host.RaiseViewActivated(model.UiApp, readOnly);
            panel.Host.ControlledApplication.RaiseDocumentSaved(model.Doc);

            // There is one state per event. The opened and the saved project carry its GUID, while
            // the family and read-only documents carry no reference and a warning instead.
            Assert.Equal(new[] { panel.Guid, null, null, panel.Guid }, scripting.Documents.Select(d => d.DocumentRef));
            Assert.Equal("Project1", scripting.Documents[0].Title);
            Assert.Equal("The current document is a family document.", scripting.Documents[1].Warning);
            Assert.Equal("The current document is read-only.", scripting.Documents[2].Warning);

            model.UiApp.ActiveUIDocument.Selection.SetElementIds(new[] { model.Wall.Id });
            // Selection is reported on idling, so each selection change is followed by
            // RaiseIdling.
            panel.Host.RaiseIdling(model.UiApp);
            model.UiApp.ActiveUIDocument.Selection.SetElementIds(new[] { model.Camera.Id });
            panel.Host.RaiseIdling(model.UiApp);

            // The wall instance is reported as its type, with a Materials subgroup listing the
            // type's materials. The camera selection gives a state with no type.
            var selected = scripting.Selections[0].Type;
            Assert.Equal(model.WallType.Id.ToString(), selected.Id);
            Assert.Equal("Materials", selected.SubGroup.Name);
            Assert.Equal(new[] { "Concrete", "Brick" }, selected.SubGroup.Items.Select(i => i.Title));
            Assert.Null(scripting.Selections[1].Type);
        }

        [Fact]
        public void UpdateProperties_WritesClassificationOnTypeAndMaterialWhenTheHostIdles()
        {
            var panel = new PanelFixture();
            var model = panel.Model;
            var properties = new List<QuavovexTypeProperty> { QuavovexTypeProperty.Create("QUAVOVEXGarnonexTitle", "Walls"), QuavovexTypeProperty.Create("QUAVOVEXGarnonexCode", "Ss_25") };

            // The same property list is applied to a type and a material, then the host idles
            // before anything is read back. The values appear under names where Uniclass replaces
            // the QUAVOVEXGarnonex prefix, with _mtrl added on the material.
            panel.Documents.UpdateProperties("Uniclass", new Dictionary<string, List<QuavovexTypeProperty>>
            {
                [model.WallType.Id.ToString()] = properties,
                [model.Concrete.Id.ToString()] = properties,
            });
            panel.Host.RaiseIdling(model.UiApp);

            Assert.Equal("Walls", model.Read(model.WallType, "UniclassTitle"));
            Assert.Equal("Ss_25", model.Read(model.WallType, "UniclassCode"));
            Assert.Equal("Ss_25", model.Read(model.Concrete, "UniclassCode_mtrl"));
        }

        [Fact]
        public void DocumentTypes_ListPlacedAssociableTypesWithMaterials_AndNoneForFamilies()
        {
            var panel = new PanelFixture();
            // Stores Pr_20 as the material's code under the Uniclass name, so the listing can
            // return it under the QUAVOVEXGarnonexCode key.
            panel.Model.Write(panel.Model.Concrete, "UniclassCode", "Pr_20");

            var types = panel.Documents.GetAllDocumentTypes("Uniclass", new[] { "QUAVOVEXGarnonexCode" });

            // Only the wall and door types are listed, and the door has no material subgroup.
            Assert.Equal(new[] { "Basic Wall", "Single Door" }, types.Select(t => t.Title));
            Assert.Null(types.Single(t => t.Title == "Single Door").SubGroup);
            var concrete = types.Single(t => t.Title == "Basic Wall").SubGroup.Items[0];
            Assert.Equal("Pr_20", concrete.Properties["QUAVOVEXGarnonexCode"]);

            // With a family document active, the parameterless listing is empty.
            panel.Documents.SetActiveDocument(new Document(panel.Model.App, "Door.rfa", "", true));
            Assert.Empty(panel.Documents.GetAllDocumentTypes());
        }

        [Fact]
        public void AssociationState_TypeAndIdPrecedence_AndSetWritesOnlyFilledFields()
        {
            var panel = new PanelFixture();
            var model = panel.Model;
            var access = new RevitAccess(model.UiApp);
            // When both a section id and a product type id are set, the product type decides
            // association_type and association_id.
            var state = new AssociationState(access, panel.Parameters) { section_id = "S1", product_type_id = "PT1" };
            Assert.Equal("product_type", state.association_type);
            Assert.Equal("PT1", state.association_id);

            state.Set(new[] { model.WallType.Id });
            // A second state holding only a section id overwrites the section value and leaves PT1
            // from the first Set in place.
            new AssociationState(access, panel.Parameters) { section_id = "S2" }.Set(new[] { model.WallType.Id });

            Assert.Equal("S2", model.Read(model.WallType, "GarnonexSpecSectionID"));
            Assert.Equal("PT1", model.Read(model.WallType, "GarnonexSpecProductTypeID"));
        }

        [Fact]
        public void DebugConsole_WritesSeparatedLinesAndScrolls()
        {
            var console = new ConsoleContent();
            int scrolled = 0;
            console.ScrollRequested += () => scrolled++;
            var service = new DebugConsoleService();
            // This line is written before Initialise and is not kept. Only output written after
            // the console is attached appears.
            service.Write("dropped", true);
            service.Initialise(console);

            // ReportError puts a dashed separator line before the message. Both writes request a
            // scroll, which gives the count of two.
            service.ReportError("boom");
            service.Write("plain", false);

            Assert.Equal(new[] { "------------------------------------\nboom", "plain" }, console.ConsoleOutput);
            Assert.Equal(2, scrolled);
        }
    }
}
