using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace Garnonex.Tests
{
    public class ParameterServiceTests
    {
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

            var values = new Dictionary<string, string> { ["GarnonexSpecSectionID"] = "", ["GarnonexSpecSectionCode"] = "" };
            service.GetParametersValues(model.Doc, model.Concrete, values);
            Assert.Equal("S2", values["GarnonexSpecSectionID"]);
            Assert.Equal("", values["GarnonexSpecSectionCode"]);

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
        }

        [Fact]
        public void SourceIdentification_AndCertification()
        {
            var model = new TestModel();
            var service = model.ParameterService();
            Assert.Null(service.GetQUAVOVEXSourceIdentification(model.WallType));

            model.WallType.AddParameter(new Definition("QUAVOVEXCertification"), "bim/cert/C123");
            model.WallType.AddParameter(new Definition("QUAVOVEXObjectId"), "O9");

            var source = service.GetQUAVOVEXSourceIdentification(model.WallType);
            Assert.Equal("C123", source.Certification);
            Assert.Equal("O9", source.ObjectId);
            Assert.Equal("", source.InstanceId);

            model.DoorType.AddParameter(new Definition("QUAVOVEXCertification"), "N/A");
            Assert.Equal("", service.GetBIMCertificationParameterValue(model.DoorType));
        }
    }
}
