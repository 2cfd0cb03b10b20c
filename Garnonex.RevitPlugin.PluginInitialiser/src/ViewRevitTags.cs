/*
 * Opens the plugin's tags asset folder with the shell's default handler and records the click.
 */
using Garnonex.Plugin.Base.Application.Settings;
using Garnonex.Plugin.Base.InteractionStats;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.Extensions.DependencyInjection;
using System.IO;

namespace Garnonex.RevitPlugin.PluginInitialiser
{
    [TransactionAttribute(TransactionMode.Manual)]
    public class ViewRevitTags : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            ServiceProvider serviceProvider = PluginInitialiser.ServiceProvider;
            // The folder comes from the asset location in the loaded settings, so it follows
            // whatever path those settings give.
            PluginSettings settings = serviceProvider.GetService<PluginSettings>();
            // This is the same tags folder that LoadGarnonexTagsCommand checks and browses.
            string tagPath= Path.Combine(settings.AssetLocation, "tags");
            // OpenURLOrFileLocation drops any failure, so a missing folder shows nothing, and the
            // command still records the click and returns Succeeded.
            ExternalUtilities.OpenURLOrFileLocation(tagPath);
            IInteractionStatLogger statlogger = serviceProvider.GetService<IInteractionStatLogger>();
            statlogger.LogEvent(InteractionEvent.CreateRibbonItem("QUAVOVEX Tags"));

            return Result.Succeeded;
        }
    }
}
