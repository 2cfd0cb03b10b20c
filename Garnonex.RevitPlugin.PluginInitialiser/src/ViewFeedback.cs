/*
 * Ribbon command that opens the feedback link from the loaded plugin settings, then records a
 * "Feedback" usage event. It reports success in every case.
 */
using Garnonex.Plugin.Base.InteractionStats;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Garnonex.Plugin.Base.Application.Settings;
using Microsoft.Extensions.DependencyInjection;

namespace Garnonex.RevitPlugin.PluginInitialiser
{
    /// <summary>
    /// In manual mode Revit opens no transaction for the command, and nothing here changes the
    /// model.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual)]
    public class ViewFeedback : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {

            ServiceProvider serviceProvider = PluginInitialiser.ServiceProvider;
            // This is the settings instance captured at start-up, so the link is the one the
            // settings held when Revit loaded the plugin.
            PluginSettings settings = serviceProvider.GetService<PluginSettings>();
            // Launch failures are swallowed by the helper, so the event is logged even if nothing
            // opens.
            ExternalUtilities.OpenURLOrFileLocation(settings.HelpLink_Feedback);
            IInteractionStatLogger statlogger = serviceProvider.GetService<IInteractionStatLogger>();
            statlogger.LogEvent(InteractionEvent.CreateRibbonItem("Feedback"));

            return Result.Succeeded;
        }
    }
}
