/*
 * Ribbon command that shows or hides the Garnonex dock panel through the shared UI controller,
 * then records a usage event for that ribbon button.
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
    public class ToggleGarnonexPanelCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            // The provider is built in OnStartup, so this command relies on start-up having
            // completed. Scoped services resolved from this root provider are the same instances
            // that start-up used.
            ServiceProvider serviceProvider = PluginInitialiser.ServiceProvider;
            // Each press flips the panel's visibility through the controller.
            serviceProvider.GetService<IPluginUiController>().ToggleGarnonexPanel();

            IInteractionStatLogger statlogger = serviceProvider.GetService<IInteractionStatLogger>();
            statlogger.LogEvent(InteractionEvent.CreateRibbonItem("GarnonexSpec"));

            return Result.Succeeded;
        }
    }
}
