/*
 * Drives the ribbon, contextual-help and watcher services against an in-memory Revit host and
 * checks the host objects they change. The ribbon test wraps two panels in a RibbonPanelVisitor
 * and calls family mode, disabling and feature mode in that order, since each assertion depends on
 * the state the previous call left. The watcher tests raise host events by hand: save events
 * directly on the ControlledApplication, and selection changes through Idling. They then count
 * what the services report.
 */
using System.Collections.Generic;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Garnonex.Plugin.Base.Help;
using Garnonex.Plugin.Base.Ribbon;
using Garnonex.Plugin.Base.Ribbon.Enums;
using Garnonex.Plugin.Base.Ribbon.Models;
using Garnonex.Plugin.Base.Ribbon.Panels;
using Garnonex.Plugin.Base.Services;
using Xunit;

namespace Garnonex.Tests
{
    public class RibbonAndWatcherTests
    {
        [Fact]
        public void PanelVisitor_FamilyMode_Disable_FeatureMode_FindItem()
        {
            var app = new UIControlledApplication(new ControlledApplication(new Application()));
            app.CreateRibbonTab("GarnonexSpec");
            var main = app.CreateRibbonPanel("GarnonexSpec", "Garnonex");
            main.AddItem(new PushButtonData("ViewGarnonexPanel", "GarnonexSpec", "a.dll", "Toggle"));
            var support = app.CreateRibbonPanel("GarnonexSpec", "GarnonexSupport");
            // The About button sits inside a pulldown, so the later tooltip and FindItem checks
            // require the visitor to reach nested items, not just top-level panel items.
            var pulldown = (PulldownButton)support.AddItem(new PulldownButtonData("Support", "Support"));
            var about = pulldown.AddPushButton(new PushButtonData("About", "About", "a.dll", "About"));
            support.AddItem(new PushButtonData("LoadGarnonexTags", "Load", "a.dll", "Load"));
            var visitor = new RibbonPanelVisitor();
            visitor.Attach(new GarnonexPanel(new RibbonPanelItem(main)));
            visitor.Attach(new GarnonexSupportPanel(new RibbonPanelItem(support)));

            visitor.SetFamilyDocumentMode();
            Assert.False(main.Visible);
            Assert.True(support.Visible && support.Enabled);

            // Disabling turns off both panels and writes the message as the tooltip of their
            // items, including the nested About button.
            visitor.DisablePanels("Open a project");
            Assert.False(main.Enabled || support.Enabled);
            Assert.Equal("Open a project", about.ToolTip);

            // Activating features re-shows and re-enables only the main panel; the support panel
            // stays disabled, and the tooltip set by DisablePanels is not cleared.
            visitor.SetFeatureMode(SpecificationFeaturesModeEnum.Activate);
            Assert.True(main.Visible && main.Enabled);
            Assert.False(support.Enabled);
            Assert.Equal("Open a project", main.GetItems()[0].ToolTip);

            // FindItem matches on both the panel key and the item key, so asking for About under
            // the main panel yields null rather than the support panel's button.
            Assert.Same(about, visitor.FindItem(QuavovexRibbonPanel.GarnonexSupport, QuavovexRibbonItem.About));
            Assert.Null(visitor.FindItem(QuavovexRibbonPanel.Garnonex, QuavovexRibbonItem.About));
        }

        [Fact]
        public void ContextualHelp_FeedbackGoesToFeedback_OthersAndTheWholeTabToSupport()
        {
            var model = new TestModel();
            var app = new UIControlledApplication(new ControlledApplication(model.App));
            app.CreateRibbonTab("GarnonexSpec");
            var panel = app.CreateRibbonPanel("GarnonexSpec", "GarnonexSupport");
            var feedback = panel.AddItem(new PushButtonData("Feedback", "Feedback", "a.dll", "Feedback"));
            var about = panel.AddItem(new PushButtonData("About", "About", "a.dll", "About"));
            var help = new ContextualHelpProvider(model.Settings, app);

            // Feedback gets its own link while any other item falls back to the support link;
            // SetDefaultContextualHelp then applies the support link across the whole tab,
            // overwriting the Feedback-specific one.
            help.SetContextualHelp(feedback, QuavovexRibbonItem.Feedback);
            help.SetContextualHelp(about, QuavovexRibbonItem.About);
            Assert.Equal(model.Settings.HelpLink_Feedback, feedback.GetContextualHelp().HelpPath);
            Assert.Equal(model.Settings.HelpLink_Support, about.GetContextualHelp().HelpPath);

            help.SetDefaultContextualHelp("GarnonexSpec");
            Assert.Equal(model.Settings.HelpLink_Support, feedback.GetContextualHelp().HelpPath);
        }

        [Fact]
        public void SaveWatch_ReportsSaveSaveAsAndSync()
        {
            var model = new TestModel();
            var controlled = new ControlledApplication(model.App);
            var saved = new List<Document>();
            var service = new SaveWatchService();
            service.ProjectSavedDelegate += saved.Add;
            service.Setup(new UIControlledApplication(controlled));
            // A second service on the same host with no subscriber must not add reports to the
            // first, so Save, Save As and synchronise give exactly three entries.
            new SaveWatchService().Setup(new UIControlledApplication(controlled));

            controlled.RaiseDocumentSaved(model.Doc);
            controlled.RaiseDocumentSavedAs(model.Doc);
            controlled.RaiseDocumentSynchronizedWithCentral(model.Doc);

            Assert.Equal(3, saved.Count);
        }

        [Fact]
        public void SelectionWatch_ReportsChangesOnce_AndSkipsSuppressed()
        {
            var model = new TestModel();
            var app = new UIControlledApplication(new ControlledApplication(model.App));
            var service = new SelectionWatchService(model.ElementService());
            var reported = new List<Element>();
            service.SelectionChanged += (sender, element) => reported.Add(element);
            service.Setup(app);
            var selection = model.UiApp.ActiveUIDocument.Selection;

            // Trace: selecting Wall and idling twice reports Wall once; the suppressed Door change
            // is skipped; clearing the selection reports nothing; selecting Door again is a fresh
            // change and is reported. That gives Wall then Door.
            selection.SetElementIds(new[] { model.Wall.Id });
            app.RaiseIdling(model.UiApp);
            app.RaiseIdling(model.UiApp);
            // Suppression covers only the next change, since the later Door selection still gets
            // through.
            service.SuppressNextEvent();
            selection.SetElementIds(new[] { model.Door.Id });
            app.RaiseIdling(model.UiApp);
            selection.SetElementIds(new ElementId[0]);
            app.RaiseIdling(model.UiApp);
            selection.SetElementIds(new[] { model.Door.Id });
            app.RaiseIdling(model.UiApp);

            Assert.Equal(new Element[] { model.Wall, model.Door }, reported);
        }
    }
}
