/*
 * Boots the plugin's settings, dependency container, versioning, analytics, logging, UI controller
 * and commands outside Revit and checks their observable results. Each test loads fresh settings
 * from beside the plugin assembly. It points the version, download, analytics, panel and help URLs
 * at a local port. Container rebuilds the plugin's own registrations, then overrides the host
 * application and the data folder. Tests that must observe output add recording doubles the same
 * way, because the container resolves the last registration of a type. Local HTTP servers supply
 * version feeds and collect analytics posts.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Garnonex.Plugin.Base.Application.Helpers;
using Garnonex.Plugin.Base.Application.Logging;
using Garnonex.Plugin.Base.Application.Settings;
using Garnonex.Plugin.Base.InteractionStats;
using Garnonex.Plugin.Base.Interfaces;
using Garnonex.Plugin.Base.Panels;
using Garnonex.Plugin.Base.UI;
using Garnonex.Plugin.Base.Versioning;
using Garnonex.RevitPlugin.PluginInitialiser;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using selraDex.Plugin.Garnonex.Base.Service;
using Xunit;

namespace Garnonex.Tests
{
    public class StartupTests
    {
        private readonly string _addinFolder = AppContext.BaseDirectory;
        private readonly TestModel _model = new TestModel();
        private readonly UIControlledApplication _app;
        private readonly PluginSettings _settings;

        public StartupTests()
        {
            _app = new UIControlledApplication(new ControlledApplication(_model.App));
            _settings = SettingsLoader.LoadSettings(typeof(PluginInitialiser).Assembly.Location);
            // The tests start no server on this port, and the versioning test uses it as its
            // unreachable case.
            string closed = $"http://127.0.0.1:{LocalServer.FreePort()}/";
            _settings.LatestVersionUrl = _settings.DownloadLatestUrl = _settings.AnalyticsUrl = _settings.PanelUrl = closed;
            _settings.HelpLink_Feedback = _settings.HelpLink_Support = closed;
        }

        /// <summary>
        /// The later AddScoped entries replace the plugin's own host application and
        /// DirectoryHelper, because the last registration for a type is the one resolved.
        /// </summary>
        private ServiceCollection Container()
        {
            var services = new ServiceCollection();
            services.AddHelpers(_app, _settings);
            services.SetupBase();
            services.RegisterBase();
            services.AddScoped<UIControlledApplication>(s => _app);
            services.AddScoped<DirectoryHelper>(s => new TempDirectoryHelper());
            return services;
        }

        private class TempDirectoryHelper : DirectoryHelper
        {
            /// <summary>
            /// Each instance creates its own temporary folder when constructed, so logs and data
            /// from different tests never share a folder.
            /// </summary>
            private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
            public override string GetApplicationDataFolder() => _folder;
        }

        private class RecordingStats : IInteractionStatLogger
        {
            public readonly System.Collections.Generic.List<InteractionEvent> Events = new System.Collections.Generic.List<InteractionEvent>();
            public void LogEvent(InteractionEvent stat) => Events.Add(stat);
        }

        [Fact]
        public void Container_ResolvesEveryService_AndTheControllerFollowsTheHost()
        {
            var services = Container();
            var scripting = new RecordingScripting();
            services.AddScoped<IGarnonexScriptingObjectService>(s => scripting);
            var provider = services.BuildServiceProvider();

            // Resolving every registered type fails the test if any service has a dependency the
            // container cannot supply.
            foreach (var serviceType in services.Select(d => d.ServiceType).Distinct())
                Assert.NotNull(provider.GetService(serviceType));
            Assert.NotNull(provider.GetService<IPluginFacade>().UiController);
            provider.GetService<ISelectionWatchService>().Setup(_app);
            provider.GetService<ISaveWatchService>().Setup(_app);

            // The opened document and an Idling tick with the Door selected must both reach the
            // scripting service. The document arrives by its creation GUID and the selection by
            // the door type's id, both as strings.
            _app.ControlledApplication.RaiseDocumentOpened(_model.Doc);
            _model.UiApp.ActiveUIDocument.Selection.SetElementIds(new[] { _model.Door.Id });
            _app.RaiseIdling(_model.UiApp);

            Assert.Equal(_model.Doc.CreationGUID.ToString(), scripting.Documents.Single().DocumentRef);
            Assert.Equal(_model.DoorType.Id.ToString(), scripting.Selections.Single().Type.Id);
            Assert.Single(provider.GetService<IGarnonexRevitDocumentService>().GetAllDocumentTypes(), t => t.Title == "Single Door");
        }

        [Fact]
        public void ShippedSettings_AbsolutePaths_AndSharedParameterFileHoldsEveryWrittenParameter()
        {
            Assert.Equal(Path.Combine(_addinFolder, "assets"), _settings.AssetLocation);
            Assert.True(File.Exists(_settings.InstalledSharedParameterFile));
            Assert.True(File.Exists(Path.Combine(_settings.AssetLocation, "ElementTypeFilter.json")));

            var app = new Application { SharedParametersFilename = _settings.InstalledSharedParameterFile };
            var names = app.OpenSharedParameterFile().Groups["GarnonexSpec"].Definitions.Select(d => d.Name).ToList();
            // Each written name is the group prefix plus a field, for example
            // GarnonexSpecProjectID, and must exist both bare and with the _mtrl suffix. The two
            // Uniclass names carry no prefix.
            var written = new[] { "ProjectID", "SpecificationID", "SectionID", "SectionTitle", "SectionCode", "ScheduleID", "ScheduleName",
                "ProductType", "ProductCode", "ProductTypeID", "ProductCodeID" }.Select(n => "GarnonexSpec" + n)
                .Concat(new[] { "UniclassTitle", "UniclassCode" });
            foreach (var name in written)
            {
                Assert.Contains(name, names);
                Assert.Contains(name + "_mtrl", names);
            }
            Assert.Contains("GarnonexSpec Project ID", names);
            Assert.Contains("GarnonexSpec Project Name", names);
        }

        [Fact]
        public void Versioning_NewerSameAndUnreachable()
        {
            var logger = new RecordingLogger();
            var service = new VersioningService(_settings, logger);
            // With the unreachable URL the check logs one error and reports the latest version as
            // running, so a failed lookup does not prompt an update.
            Assert.True(service.RunningLatestVersion());
            Assert.Single(logger.Errors);

            // The trailing newline must be ignored, and 99.0.0 counts as newer, so the check
            // returns false. Changing the URL after construction takes effect, so the service
            // reads it on each call.
            using (var feed = new LocalServer("99.0.0\n"))
            {
                _settings.LatestVersionUrl = feed.Url;
                Assert.False(service.RunningLatestVersion());
            }
            // A feed serving exactly the running version counts as latest.
            using (var feed = new LocalServer(_settings.Version))
            {
                _settings.LatestVersionUrl = feed.Url;
                Assert.True(service.RunningLatestVersion());
            }
        }

        [Fact]
        public void UsageEvent_IsPostedWithThePluginVersion()
        {
            using var collector = new LocalServer("");
            _settings.AnalyticsUrl = collector.Url;

            new GAInteractionStatLogger(_settings, new RecordingLogger()).LogEvent(InteractionEvent.CreateRibbonItem("About"));

            // The posted JSON holds an events array whose first entry carries the event name, with
            // the item and plugin version under params.
            var sent = JObject.Parse(collector.WaitForBody());
            Assert.Equal("RibbonItem", (string)sent["events"][0]["name"]);
            Assert.Equal("About", (string)sent["events"][0]["params"]["item"]);
            Assert.Equal(_settings.Version, (string)sent["events"][0]["params"]["plugin_version"]);
        }

        [Fact]
        public void Logger_AppendsToItsFile_AndNeverThrows()
        {
            var helper = new TempDirectoryHelper();
            var logger = new Logger(helper);
            logger.LogError("first");
            logger.LogError("second");
            // The second line ends with the second message, so each call appends a line rather
            // than overwriting the file.
            Assert.EndsWith("ERROR second", File.ReadAllLines(logger.LogFile)[1]);

            // Replacing the log folder with a plain file makes the next write fail, and the test
            // passes only if LogError absorbs that failure.
            Directory.Delete(helper.GetApplicationDataFolder(), true);
            File.WriteAllText(helper.GetApplicationDataFolder(), "a file where the folder was");
            logger.LogError("lost");
        }

        [Fact]
        public void UiController_RegistersThenTogglesThePanel()
        {
            var panel = new RecordingPanel();
            // The factory supplies a panel only for PanelType.Garnonex. The recorded calls show
            // one registration at initialisation, then toggles that alternate, starting with Show.
            var controller = new PluginUiController(type => type == PanelType.Garnonex ? panel : null);

            controller.InitialiseDockPanels();
            controller.ToggleGarnonexPanel();
            controller.ToggleGarnonexPanel();

            Assert.Equal(new[] { "Register", "Show", "Hide" }, panel.Calls);
        }

        [Fact]
        public void Commands_SendTheirUsageEvents()
        {
            var services = Container();
            var stats = new RecordingStats();
            services.AddScoped<IInteractionStatLogger>(s => stats);
            // Commands take their services from the static ServiceProvider, so pointing it at this
            // container lets RecordingStats capture their events.
            typeof(PluginInitialiser).GetProperty(nameof(PluginInitialiser.ServiceProvider)).SetValue(null, services.BuildServiceProvider());
            // No browser here: a program that starts and ends stands in for opening the download page.
            _settings.DownloadLatestUrl = "/bin/true";
            var commands = new IExternalCommand[] { new Update(), new ViewFeedback(), new ViewHelp(), new ViewRevitTags(), new AddBIMObjectStandard(), new UpdateObjects() };

            foreach (var command in commands)
            {
                string message = "";
                // Each command runs against the model's UI application with an empty element set
                // and must return Succeeded.
                Assert.Equal(Result.Succeeded, command.Execute(new ExternalCommandData(_model.UiApp), ref message, new ElementSet()));
            }

            // Each command logs exactly one event, in execution order, keyed by its item label.
            // Labels need not match class names; ViewRevitTags reports QUAVOVEX Tags.
            Assert.Equal(new[] { "Update", "Feedback", "Help", "QUAVOVEX Tags", "Add properties", "Update objects" },
                stats.Events.Select(e => e.Parameters.Single(p => p.Key == "item").Value));
        }
    }
}
