/*
 * Handles the Add properties ribbon command, which only resolves services from the shared provider
 * and records the click.
 */
using Garnonex.Plugin.Base.InteractionStats;
using Garnonex.Plugin.Base.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.Extensions.DependencyInjection;

namespace Garnonex.RevitPlugin.PluginInitialiser
{
    [TransactionAttribute(TransactionMode.Manual)]
    public class AddBIMObjectStandard : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            ServiceProvider serviceProvider = PluginInitialiser.ServiceProvider;

            IPluginUiController controller = serviceProvider.GetService<IPluginUiController>();
            IInteractionStatLogger statlogger = serviceProvider.GetService<IInteractionStatLogger>();
            statlogger.LogEvent(InteractionEvent.CreateRibbonItem("Add properties"));
            // No transaction is opened, so the manual transaction mode leaves the model untouched,
            // and the command always reports success.
            return Result.Succeeded;
        }
    }
}
