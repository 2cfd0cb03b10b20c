/*
 * Handles the About ribbon command. It pulls the settings, logger and versioning service from the
 * plugin-wide provider, records the click, and opens the About window built from them.
 */
using System.Windows.Forms;
using Garnonex.Plugin.Base.Application.Logging;
using Garnonex.Plugin.Base.Application.Settings;
using Garnonex.Plugin.Base.InteractionStats;
using Garnonex.Plugin.Base.Versioning;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Microsoft.Extensions.DependencyInjection;

namespace Garnonex.RevitPlugin.PluginInitialiser
{
    [TransactionAttribute(TransactionMode.Manual)]
    public class About : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            ServiceProvider serviceProvider = PluginInitialiser.ServiceProvider;
            PluginSettings settings = serviceProvider.GetService<PluginSettings>();
            ILogger logger = serviceProvider.GetService<ILogger>();
            IVersioningService versioningService = serviceProvider.GetService<IVersioningService>();
            IInteractionStatLogger statlogger = serviceProvider.GetService<IInteractionStatLogger>();
            // The click is recorded before the window is created, so it is counted even if
            // building the window throws.
            statlogger.LogEvent(InteractionEvent.CreateRibbonItem("About"));

            Garnonex.Plugin.Base.UI.Forms.About win = new Garnonex.Plugin.Base.UI.Forms.About(settings, logger, versioningService);
            // Show opens the window modelessly, so Execute returns Succeeded at once while the
            // window stays open alongside Revit.
            win.Show();

            return  Result.Succeeded;
        }
    }
}
