// The Revit stand-in: the UI application, documents, selection, external events and commands.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application) { Application = application; }

        public UIApplication Application { get; }
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    public enum ExternalEventRequest { Accepted, Pending, Denied, TimedOut }

    /// <summary>A raised event runs when the host next idles.</summary>
    public class ExternalEvent
    {
        private static readonly List<ExternalEvent> Raised = new List<ExternalEvent>();
        private readonly IExternalEventHandler _handler;

        private ExternalEvent(IExternalEventHandler handler) { _handler = handler; }

        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler);

        public ExternalEventRequest Raise()
        {
            lock (Raised)
            {
                if (Raised.Contains(this)) return ExternalEventRequest.Pending;
                Raised.Add(this);
            }
            return ExternalEventRequest.Accepted;
        }

        internal static void RunRaised(UIApplication app)
        {
            List<ExternalEvent> toRun;
            lock (Raised)
            {
                toRun = Raised.ToList();
                Raised.Clear();
            }
            foreach (var raised in toRun) raised._handler.Execute(app);
        }
    }

    public interface IDropHandler
    {
        void Execute(UIDocument document, object data);
    }

    public class UIApplication
    {
        public UIApplication(Application application) { Application = application; }

        public Application Application { get; }
        public UIDocument ActiveUIDocument { get; set; }
    }

    public class UIDocument
    {
        public UIDocument(Document document) { Document = document; }

        public Document Document { get; }
        public Selection.Selection Selection { get; } = new Selection.Selection();
    }

    /// <summary>
    /// The application as an add-in sees it at start-up: ribbon, dockable panes and events. The host
    /// raises the events through the Raise methods.
    /// </summary>
    public class UIControlledApplication
    {
        private readonly Dictionary<string, List<RibbonPanel>> _tabs = new Dictionary<string, List<RibbonPanel>>();
        private readonly Dictionary<Guid, DockablePane> _panes = new Dictionary<Guid, DockablePane>();

        public UIControlledApplication(ControlledApplication controlledApplication) { ControlledApplication = controlledApplication; }

        public ControlledApplication ControlledApplication { get; }

        public event EventHandler<IdlingEventArgs> Idling;
        public event EventHandler<ViewActivatedEventArgs> ViewActivated;

        public void CreateRibbonTab(string tabName)
        {
            if (_tabs.ContainsKey(tabName)) throw new ArgumentException($"The tab {tabName} already exists.");
            _tabs[tabName] = new List<RibbonPanel>();
        }

        /// <summary>
        /// Here a second panel with an existing name is simply added to the tab. Revit rejects it
        /// with an ArgumentException.
        /// </summary>
        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (!_tabs.TryGetValue(tabName, out var panels)) throw new ArgumentException($"The tab {tabName} does not exist.");
            var panel = new RibbonPanel(panelName);
            panels.Add(panel);
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName) =>
            _tabs.TryGetValue(tabName, out var panels) ? panels.ToList() : throw new ArgumentException($"The tab {tabName} does not exist.");

        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider)
        {
            if (_panes.ContainsKey(id.Guid)) throw new ArgumentException($"The pane {title} is already registered.");
            _panes[id.Guid] = new DockablePane(provider);
        }

        public DockablePane GetDockablePane(DockablePaneId id) =>
            _panes.TryGetValue(id.Guid, out var pane) ? pane : throw new ArgumentException("The pane is not registered.");

        /// <summary>Host side: runs the raised external events, then the Idling handlers.</summary>
        public void RaiseIdling(UIApplication application)
        {
            ExternalEvent.RunRaised(application);
            Idling?.Invoke(application, new IdlingEventArgs());
        }

        /// <summary>Host side: a view of the document became active.</summary>
        public void RaiseViewActivated(UIApplication application, Document document) =>
            ViewActivated?.Invoke(application, new ViewActivatedEventArgs(document));
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public class Selection
    {
        private List<ElementId> _ids = new List<ElementId>();

        public ICollection<ElementId> GetElementIds() => _ids.ToList();

        public void SetElementIds(ICollection<ElementId> elementIds) => _ids = elementIds.ToList();
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class IdlingEventArgs : EventArgs
    {
    }

    public class ViewActivatedEventArgs : EventArgs
    {
        public ViewActivatedEventArgs(Document document) { Document = document; }

        public Document Document { get; }
    }
}
