/*
 * Each test builds its own model, so documents are never shared between tests. The record of shown
 * dialogs is static, so the constructor clears it, and parallel test runs are turned off for the
 * whole assembly because one test also changes the global current culture. Each service comes from
 * a fresh call and shares the model's logger and settings, so errors that any service logs during
 * a test end up in one list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Garnonex.Plugin.Base.Application.Logging;
using Garnonex.Plugin.Base.Application.Settings;
using Garnonex.Plugin.Base.Application.UserSettings;
using Garnonex.Plugin.Base.Filtering;
using Garnonex.Plugin.Base.Services;
using Garnonex.Plugin.Base.Services.Errors;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Garnonex.Tests
{
    /// <summary>
    /// A small project on the Revit stand-in: a wall type with two layer materials and one placed
    /// wall, a door family with one instance, a camera (blacklisted) and the shipped settings.
    /// </summary>
    internal class TestModel
    {
        /// <summary>
        /// Assets are looked up next to the test binaries, so the shared parameter file must be
        /// copied to the output folder at build time.
        /// </summary>
        public static readonly string Assets = Path.Combine(AppContext.BaseDirectory, "assets");
        public static readonly string SharedParameterFile = Path.Combine(Assets, "GarnonexSpecSharedParameters.txt");

        public readonly Application App = new Application();
        public readonly Document Doc;
        public readonly UIApplication UiApp;
        public readonly HostObjAttributes WallType;
        public readonly HostObject Wall;
        public readonly Material Concrete, Brick;
        public readonly FamilySymbol DoorType;
        public readonly FamilyInstance Door;
        public readonly Element Camera;
        public readonly RecordingLogger Logger = new RecordingLogger();
        public readonly PluginSettings Settings;

        public TestModel()
        {
            // The dialog record outlives each model, so it is emptied here, and assertions then
            // see only the dialogs shown during the current test.
            TaskDialog.Shown.Clear();
            // A distinct user file name lets tests check that the service leaves the application's
            // setting unchanged after it binds from the installed file.
            App.SharedParametersFilename = "user.txt";
            Doc = new Document(App, "Project1", "/models/Project1.rvt");
            var walls = new Category("Walls");
            Concrete = new Material(Doc, "Concrete");
            Brick = new Material(Doc, "Brick");
            // Layers refer to materials by ID, so both materials are created before the wall type.
            WallType = new HostObjAttributes(Doc, "Basic Wall", "Generic 200", walls)
            {
                CompoundStructure = new CompoundStructure(new[] { new CompoundStructureLayer(Concrete.Id), new CompoundStructureLayer(Brick.Id) })
            };
            Wall = new HostObject(Doc, WallType);
            var doorFamily = new Family(Doc, "Single Door");
            DoorType = new FamilySymbol(Doc, doorFamily, "900x2100", new Category("Doors"));
            Door = new FamilyInstance(Doc, DoorType);
            var cameraType = new ElementType(Doc, "Camera", "3D View", new Category("Cameras"));
            // The camera is linked to its type only through TypeId, which puts it in the Cameras
            // category that FixedUserSettings blacklists.
            Camera = new Element(Doc, "Camera 1", cameraType.Category) { TypeId = cameraType.Id };
            UiApp = new UIApplication(App) { ActiveUIDocument = new UIDocument(Doc) };
            Settings = new PluginSettings
            {
                Version = "1.2.0",
                RibbonTabName = "GarnonexSpec",
                AssetLocation = Assets,
                InstalledSharedParameterFile = SharedParameterFile,
                HelpLink_Support = "http://support.example/",
                HelpLink_Feedback = "http://feedback.example/",
                Enable_Garnonex = true,
                Enable_GarnonexSupport = true,
            };
        }

        public ParameterService ParameterService()
        {
            var sharedParameterFiles = new SharedParameterFileService();
            // One SharedParameterFileService instance is passed to both the family service and the
            // parameter service.
            return new ParameterService(Logger, sharedParameterFiles, new FamilyParameterService(Logger, sharedParameterFiles, Settings), Settings, new ErrorDailogService());
        }

        public ElementService ElementService() => new ElementService(new FixedUserSettings(), Settings);

        /// <summary>Writes values as the program does, in a transaction of its own.</summary>
        public void Write(Element element, string parameterName, string value)
        {
            // Goes through SetParametersValues, so the value is written in the service's own
            // transaction rather than set on the parameter directly.
            ParameterService().SetParametersValues(Doc, element, new Dictionary<string, string> { [parameterName] = value });
        }

        /// <summary>
        /// Returns null when the element lacks the parameter, which tests use to show that a name
        /// was never bound.
        /// </summary>
        public string Read(Element element, string parameterName) => element.LookupParameter(parameterName)?.AsString();
    }

    internal class RecordingLogger : ILogger
    {
        public readonly List<string> Errors = new List<string>();
        /// <summary>
        /// Keeps every logged error in order, so tests can assert on them.
        /// </summary>
        public void LogError(string toLog) => Errors.Add(toLog);
    }

    internal class FixedUserSettings : IUserSettings
    {
        /// <summary>
        /// Blacklists only the Cameras category, which matches the camera element that TestModel
        /// builds.
        /// </summary>
        public ElementTypeFilter ElementTypeFilter { get; } = new ElementTypeFilter { BlackList = { "Cameras" } };
    }
}
