using System.Diagnostics;
using System.IO;
using Garnonex.Plugin.Base.Application.Helpers;
using Garnonex.Plugin.Base.Application.Settings;
using Garnonex.Plugin.Base.Panels.State;
using Garnonex.Plugin.Base.Versioning;
using Garnonex.Plugin.Chorus.Base.Service;
using Autodesk.Revit.UI;
using selraDex.Plugin.Garnonex.Base.UI;

namespace selraDex.Plugin.Garnonex.Base.Service
{
    /// <summary>
    /// The GarnonexSpec dockable pane. Its WPF view is made only when Revit asks for the pane's
    /// content; the scripting service is initialised once the view's WebView2 is ready.
    /// </summary>
    public class GarnonexPanelService : IDockablePanelService, IDockablePaneProvider
    {
        private static readonly DockablePaneId PaneId = new DockablePaneId(new Guid("3c9b7d1e-58a4-4f0b-9e26-7d4c1b2a6f85"));

        private readonly UIControlledApplication _application;
        private readonly PluginSettings _settings;
        private readonly IGarnonexScriptingObjectService _scriptingService;
        private readonly IDebugConsoleService _debugConsoleService;
        private readonly IVersioningService _versioningService;
        private readonly DirectoryHelper _directoryHelper;
        private GarnonexPanelView _view;
        private bool _registered;
        private string _documentRef;

        public GarnonexPanelService(UIControlledApplication application, PluginSettings settings, IGarnonexScriptingObjectService scriptingService,
            IDebugConsoleService debugConsoleService, IVersioningService versioningService, DirectoryHelper directoryHelper)
        {
            _application = application;
            _settings = settings;
            _scriptingService = scriptingService;
            _debugConsoleService = debugConsoleService;
            _versioningService = versioningService;
            _directoryHelper = directoryHelper;
        }

        public bool? IsVisible => _registered ? _application.GetDockablePane(PaneId).IsShown() : null;

        public bool IsRevit2022 => _application.ControlledApplication.VersionNumber == "2022";

        public void Register()
        {
            _application.RegisterDockablePane(PaneId, "GarnonexSpec", this);
            _registered = true;
        }

        public void Show()
        {
            _application.GetDockablePane(PaneId).Show();
        }

        public void Hide()
        {
            _application.GetDockablePane(PaneId).Hide();
        }

        public void SetupDockablePane(DockablePaneProviderData data)
        {
            var consoleContent = new ConsoleContent();
            _debugConsoleService.Initialise(consoleContent);
            _view = new GarnonexPanelView(Path.Combine(_directoryHelper.GetApplicationDataFolder(), "WebView2"), consoleContent);
            _view.Browser.CoreWebView2InitializationCompleted += (sender, e) =>
            {
                if (!e.IsSuccess)
                {
                    _debugConsoleService.ReportError("WebView2 could not start: " + e.InitializationException?.Message);
                    return;
                }
                _scriptingService.Initialise(_view.Browser, this);
                NimbusDockablePanelService.Redraw = () => _view.Browser.Reload();
            };
            _view.Browser.NavigationCompleted += (sender, e) => NavigationCompleted(_documentRef, _view.Browser.Source?.ToString());
            data.FrameworkElement = _view;
            NavigateToHome();
        }

        public void Enable(DocumentState state)
        {
            _documentRef = state.DocumentRef;
            _view?.Enable(state.HasValidRef(), state.Warning);
        }

        public void NavigateToHome()
        {
            _view?.Navigate(_settings.PanelUrl);
        }

        public void NavigationCompleted(string documentRef, string url)
        {
            _debugConsoleService.Write($"Navigation completed for document {documentRef}: {url}");
        }

        public void UpdateRequired()
        {
            string url = _versioningService.GetDownloadLatestUrl();
            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                _debugConsoleService.ReportError("Could not open " + url + ": " + ex.Message);
            }
        }
    }
}
