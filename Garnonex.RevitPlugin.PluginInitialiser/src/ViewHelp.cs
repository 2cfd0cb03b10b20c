/*
 * Ribbon command that opens the support link from the plugin settings, then logs a "Help" usage
 * event as a ribbon-item interaction.
 */
using Garnonex.Plugin.Base.InteractionStats;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Garnonex.Plugin.Base.Application.Settings;
using Microsoft.Extensions.DependencyInjection;

namespace Garnonex.RevitPlugin.PluginInitialiser
{
    [TransactionAttribute(TransactionMode.Manual)]
    public class ViewHelp : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            ServiceProvider serviceProvider = PluginInitialiser.ServiceProvider;
            // Resolves the settings object loaded once at start-up rather than reading the
            // settings file again.
            PluginSettings settings = serviceProvider.GetService<PluginSettings>();
            // The helper swallows launch errors, so a bad link still leaves the command reporting
            // success.
            ExternalUtilities.OpenURLOrFileLocation(settings.HelpLink_Support);
            IInteractionStatLogger statlogger = serviceProvider.GetService<IInteractionStatLogger>();
            // This label is what tells this command apart from Feedback and the other ribbon
            // commands in the usage stats.
            statlogger.LogEvent(InteractionEvent.CreateRibbonItem("Help"));

            return Result.Succeeded;
        }
    }
}
