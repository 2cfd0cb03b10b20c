/*
 * Builds a fresh TestModel and ParameterService in each test, so the tests share no documents. The
 * tests cover writing, reading and clearing type and material values; read-only targets and
 * targets that cannot hold the value; project information; a family parameter set under a German
 * culture; and reading source identification. Several tests check that the document is not
 * modifiable afterwards, which shows the service closed any transaction it opened, including on
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Garnonex.Plugin.Base;
using Garnonex.Plugin.Base.RevitOverrides;
using Garnonex.Plugin.Base.Services;
using Xunit;

namespace Garnonex.Tests
{
    public class ParameterServiceTests
    {
        /// <summary>
        /// Material values are expected under the name with a _mtrl suffix, so the plain name must
        /// read null on the material. The application's shared parameter file name must still be
        /// user.txt after binding from the installed file.
        /// </summary>
        [Fact]
        public void SetGetAndClear_OnTypeAndMaterial_BindFromInstalledFile()
        {
            var model = new TestModel();
            var service = model.ParameterService();

            service.SetParametersValues(model.Doc, model.WallType, new Dictionary<string, string> { ["GarnonexSpecSectionID"] = "S1" });
            service.SetParametersValues(model.Doc, model.Concrete, new Dictionary<string, string> { ["GarnonexSpecSectionID"] = "S2" });

            Assert.Equal("S1", model.Read(model.WallType, "GarnonexSpecSectionID"));
            Assert.Equal("S2", model.Read(model.Concrete, "GarnonexSpecSectionID_mtrl"));
            Assert.Null(model.Read(model.Concrete, "GarnonexSpecSectionID"));
            Assert.Equal("user.txt", model.App.SharedParametersFilename);

            // Get writes only values it finds: the code key stays empty because the material never
            // held it.
            var values = new Dictionary<string, string> { ["GarnonexSpecSectionID"] = "", ["GarnonexSpecSectionCode"] = "" };
            service.GetParametersValues(model.Doc, model.Concrete, values);
            Assert.Equal("S2", values["GarnonexSpecSectionID"]);
            Assert.Equal("", values["GarnonexSpecSectionCode"]);

            // Clear writes the previous value back into the dictionary before emptying the
            // parameter, so the caller learns what was removed.
            var cleared = new Dictionary<string, string> { ["GarnonexSpecSectionID"] = "" };
            service.ClearParametersValues(model.Doc, model.WallType, cleared);
            Assert.Equal("S1", cleared["GarnonexSpecSectionID"]);
            Assert.False(model.WallType.LookupParameter("GarnonexSpecSectionID").HasValue);
        }

        [Fact]
        public void SetParameter_ReadOnly_ShowsErrorAndReturnsFalse()
        {
            var model = new TestModel();
            var service = model.ParameterService();
            var parameter = model.WallType.AddParameter(new ExternalDefinition("Locked", System.Guid.NewGuid()), "old");
            parameter.IsReadOnly = true;

            // The false result, the old value and a dialog mentioning read-only are all expected,
            // and no transaction may be left open.
            bool written = service.SetParameter(model.Doc, model.WallType, service.GetParameterInfo("Locked", "new", "Type"));

            Assert.False(written);
            Assert.Equal("old", parameter.AsString());
            Assert.Contains(TaskDialog.Shown, d => d.MainInstruction.Contains("read-only"));
            Assert.False(model.Doc.IsModifiable);
        }

        [Fact]
        public void ProjectInfo_SetThenRemove()
        {
            var model = new TestModel();
            var service = model.ParameterService();

            Assert.True(service.SetProjectInfo(model.Doc, "P1", "Tower"));
            Assert.Equal("P1", model.Read(model.Doc.ProjectInformation, "GarnonexSpec Project ID"));
            Assert.Equal("Tower", model.Read(model.Doc.ProjectInformation, "GarnonexSpec Project Name"));

            Assert.True(service.RemoveProjectInfo(model.Doc));
            Assert.Null(model.Doc.ProjectInformation.LookupParameter("GarnonexSpec Project ID"));

            // A read-only ID parameter left on project information makes a later set return false
            // rather than throw.
            model.Doc.ProjectInformation.AddParameter(new ExternalDefinition("GarnonexSpec Project ID", Guid.NewGuid()), "P0").IsReadOnly = true;
            Assert.False(service.SetProjectInfo(model.Doc, "P1", "Tower"));
        }

        [Fact]
        public void SetParameter_TypelessElementOrNoSharedReplacement_ReturnsFalse_AndLeavesNoTransactionOpen()
        {
            var model = new TestModel();
            var service = model.ParameterService();
            // An element built without a type has nowhere to hold a Type parameter, so the write
            // must fail and leave no transaction open.
            var level = new Element(model.Doc, "Level 1");

            Assert.False(service.SetParameter(model.Doc, level, service.GetParameterInfo("GarnonexSpecSectionID", "S1", "Type")));
            Assert.False(model.Doc.IsModifiable);

            var walls = new CategorySet();
            walls.Insert(model.WallType.Category);
            // Binds a project parameter to the wall category through a plain Definition, not a
            // shared one, which the service declines to write.
            using (var transaction = new Transaction(model.Doc, "Project parameter"))
            {
                transaction.Start();
                model.Doc.ParameterBindings.Insert(new Definition("Legacy"), new TypeBinding(walls), GroupTypeId.General);
                transaction.Commit();
            }
            Assert.False(service.SetParameter(model.Doc, model.WallType, service.GetParameterInfo("Legacy", "v", "Type")));
        }

        [Fact]
        public void SetParameter_OnFamilyInstance_ReplacesTheFamilysOwnParameterWithTheSharedOne()
        {
            var model = new TestModel();
            var service = model.ParameterService();
            // The door type starts with a non-shared parameter of the same name, owned by the
            // family.
            model.DoorType.AddParameter(new Definition("GarnonexSpecSectionID"), "old");
            var info = service.GetParameterInfo("GarnonexSpecSectionID", "S1", "Type");

            // With the settings pointing at a missing file, no shared replacement can be made, and
            // the old value must survive the failed attempt.
            model.Settings.InstalledSharedParameterFile = "missing.txt";
            Assert.False(service.SetParameter(model.Doc, model.Door, info));
            Assert.Equal("old", model.Read(model.DoorType, "GarnonexSpecSectionID"));

            model.Settings.InstalledSharedParameterFile = TestModel.SharedParameterFile;
            // Writing through the instance reaches its type, whose parameter now has an external
            // definition holding S1.
            Assert.True(service.SetParameter(model.Doc, model.Door, info));
            var parameter = model.DoorType.LookupParameter("GarnonexSpecSectionID");
            Assert.IsType<ExternalDefinition>(parameter.Definition);
            Assert.Equal("S1", parameter.AsString());
        }

        [Fact]
        public void FamilyParameterNumbers_ParseAlikeInEveryCulture_AndTextThatIsNoNumberFails()
        {
            var model = new TestModel();
            var service = new FamilyParameterService(model.Logger, new SharedParameterFileService(), model.Settings);
            var familyDocument = model.Doc.EditFamily(model.DoorType.Family);
            ParameterInfo Width(string value) => new ParameterInfo("Width", value, "Type", "GarnonexSpec", SpecTypeId.Length, GroupTypeId.Geometry);
            var culture = CultureInfo.CurrentCulture;
            // Under de-DE the dot is a group separator, so culture-bound parsing would turn 2.5
            // into 25; the later check for 2.5 shows the text is parsed the same in any culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                using var transaction = new Transaction(familyDocument, "Width");
                transaction.Start();
                familyDocument.FamilyManager.AddParameter(new ExternalDefinition("Width", Guid.NewGuid(), SpecTypeId.Length), GroupTypeId.Geometry, false);

                Assert.True(service.SetParameter(familyDocument, Width("2.5")).IsSucceeded);
                Assert.True(service.SetParameter(familyDocument, Width("abc")).IsFailed);
                transaction.Commit();
            }
            finally
            {
                // Restored in finally, so a failed assertion cannot leave the German culture set
                // for later tests.
                CultureInfo.CurrentCulture = culture;
            }

            // Loading the edited family back into the project carries the new width to the door
            // type.
            familyDocument.LoadFamily(model.Doc, new FamilyLoadOptions(null, null));
            Assert.Equal(2.5, model.DoorType.LookupParameter("Width").AsDouble());
        }

        [Fact]
        public void SourceIdentification_AndCertification()
        {
            var model = new TestModel();
            var service = model.ParameterService();
            // A type with no source parameters yields null rather than an empty record.
            Assert.Null(service.GetQUAVOVEXSourceIdentification(model.WallType));

            // Certification keeps only the last path segment, C123 from bim/cert/C123, and a
            // missing instance ID reads as an empty string.
            model.WallType.AddParameter(new Definition("QUAVOVEXCertification"), "bim/cert/C123");
            model.WallType.AddParameter(new Definition("QUAVOVEXObjectId"), "O9");

            var source = service.GetQUAVOVEXSourceIdentification(model.WallType);
            Assert.Equal("C123", source.Certification);
            Assert.Equal("O9", source.ObjectId);
            Assert.Equal("", source.InstanceId);

            // N/A counts as no certification and comes back empty.
            model.DoorType.AddParameter(new Definition("QUAVOVEXCertification"), "N/A");
            Assert.Equal("", service.GetBIMCertificationParameterValue(model.DoorType));
        }
    }
}
