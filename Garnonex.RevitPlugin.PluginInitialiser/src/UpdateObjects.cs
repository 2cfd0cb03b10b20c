/*
 * Handles the Update objects ribbon command, which only resolves services from the shared provider
 * and records the click.
 */
using Garnonex.Plugin.Base.InteractionStats;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Microsoft.Extensions.DependencyInjection;
using Autodesk.Revit.DB;
using Garnonex.Plugin.Base.UI;

namespace Garnonex.RevitPlugin.PluginInitialiser
{
    [TransactionAttribute(TransactionMode.Manual)]
    public class UpdateObjects : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            ServiceProvider serviceProvider = PluginInitialiser.ServiceProvider;

            IPluginUiController controller = serviceProvider.GetService<IPluginUiController>();
            IInteractionStatLogger statlogger = serviceProvider.GetService<IInteractionStatLogger>();
            statlogger.LogEvent(InteractionEvent.CreateRibbonItem("Update objects"));

            // No model change is made, so no transaction is opened and the result is always
            // Succeeded.
            return Result.Succeeded;
        }
    }
}
