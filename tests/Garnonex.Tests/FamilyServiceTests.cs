/*
 * Loads family files into the test model from .rfa files written to a temporary folder for each
 * test instance. Every load runs inside a transaction that is started and committed around the
 * service call. The interactive path goes through LoadInteractive, which also hands the service an
 * ErrorDailogService. The tests read the outcome from the reported names and from the dialogs
 * collected in TaskDialog.Shown, and steer the answer with TaskDialog.NextAnswer.
 */
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Garnonex.Plugin.Base.Services;
using Garnonex.Plugin.Base.Services.Errors;
using Xunit;

namespace Garnonex.Tests
{
    public class FamilyServiceTests
    {
        private readonly TestModel _model = new TestModel();
        /// <summary>
        /// Each test instance gets a fresh temporary subfolder, so the files written by Tag in one
        /// test never collide with another test's files.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

        /// <summary>
        /// Runs the interactive load in a committed transaction and wraps the reported names in a
        /// one-element array. Tests read element 0, which is empty when the load was refused or
        /// skipped.
        /// </summary>
        private string[] LoadInteractive(params string[] files)
        {
            using var transaction = new Transaction(_model.Doc, "Load");
            transaction.Start();
            new FamilyService().LoadFamiliesIntoModelInteractive(new ErrorDailogService(), _model.UiApp.ActiveUIDocument, files, out string names);
            transaction.Commit();
            return new[] { names };
        }

        /// <summary>
        /// Writes the content as name.rfa and returns the path. Calling it again with the same name
        /// overwrites the file, which is how the test makes an already loaded family count as
        /// changed.
        /// </summary>
        private string Tag(string name, string content)
        {
            string path = Path.Combine(_folder, name + ".rfa");
            File.WriteAllText(path, content);
            return path;
        }

        [Fact]
        public void NonInteractiveLoad_LoadsEveryFile()
        {
            string tag = Tag("Door Tag", "v1");
            using var transaction = new Transaction(_model.Doc, "Load");
            transaction.Start();

            bool loaded = new FamilyService().LoadFamiliesIntoModel(_model.UiApp.ActiveUIDocument, new[] { tag }, out string names);

            Assert.True(loaded);
            Assert.Equal("Door Tag", names);
            Assert.Contains(new FilteredElementCollector(_model.Doc).OfClass(typeof(Family)), f => f.Name == "Door Tag");
        }

        [Fact]
        public void InteractiveLoads_New_Identical_ChangedYesThenNo_Missing()
        {
            string tag = Tag("Wall Tag", "v1");
            Assert.Equal("Wall Tag", LoadInteractive(tag)[0]);

            // A second load of the unchanged file reports no names and shows a dialog saying it is
            // the same as the existing family.
            Assert.Equal("", LoadInteractive(tag)[0]);
            Assert.Contains(TaskDialog.Shown, d => d.MainContent.Contains("same as the one existing"));

            Tag("Wall Tag", "v2");
            // The preset Yes accepts the reload of the changed v2 file. The later v3 load is
            // expected to be refused, so two "You are trying to load" dialogs are counted in
            // total.
            TaskDialog.NextAnswer = TaskDialogResult.Yes;
            Assert.Equal("Wall Tag", LoadInteractive(tag)[0]);

            Tag("Wall Tag", "v3");
            Assert.Equal("", LoadInteractive(tag)[0]);
            Assert.Equal(2, TaskDialog.Shown.Count(d => d.MainInstruction.StartsWith("You are trying to load")));

            // A path that was never written still comes back by its file name, Gone.
            Assert.Equal("Gone", LoadInteractive(Path.Combine(_folder, "Gone.rfa"))[0]);
        }
    }
}
