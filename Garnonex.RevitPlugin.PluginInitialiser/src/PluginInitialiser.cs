/*
 * Starts the plugin when Revit loads it. It fills a service collection and builds the provider
 * that every command reads through the static ServiceProvider. It then builds the ribbon, sets up
 * the dock panels, hooks the selection and save watchers into the application, and records a load
 * event. All registration has to finish before the provider is built, because later additions do
 * not reach it.
 */
using System;
using System.Reflection;
using Autodesk.Revit.UI;
using Microsoft.Extensions.DependencyInjection;
using Garnonex.Plugin.Base.Interfaces;
using Garnonex.Plugin.Base.Ribbon;
using Garnonex.Plugin.Base.Application.Logging;
using Garnonex.Plugin.Base.Application.Settings;
using Garnonex.Plugin.Base.InteractionStats;

namespace Garnonex.RevitPlugin.PluginInitialiser
{
    public class PluginInitialiser : IExternalApplication
    {
        
        /// <summary>
        /// Set once in OnStartup and read by each command; it stays null until startup has built
        /// the provider.
        /// </summary>
        public static ServiceProvider ServiceProvider { private set; get; }

        public Result OnStartup(UIControlledApplication application)
        {

            ServiceCollection serviceCollection = new ServiceCollection();

            InitialisePlugin(application, serviceCollection);
            ServiceProvider = serviceCollection.BuildServiceProvider();


            // The ribbon service receives the on-disk location of this assembly, which also
            // contains the command classes.
            Assembly executingAssembly = Assembly.GetAssembly(this.GetType());
     
            IRibbonService ribbonService = ServiceProvider.GetService<IRibbonService>();
            
            ribbonService.InitialiseQuavovexRibbon(application, executingAssembly.Location);


            IPluginFacade service =
                       ServiceProvider.GetService<IPluginFacade>();

            // Dock panels are set up through the facade's UI controller once the ribbon is in
            // place.
            service.UiController.InitialiseDockPanels();



            ISelectionWatchService selectionWatchService = ServiceProvider.GetService<ISelectionWatchService>();
            selectionWatchService.Setup(application);

            ISaveWatchService saveWatchService = ServiceProvider.GetService<ISaveWatchService>();
            saveWatchService.Setup(application);

            IInteractionStatLogger statlogger = ServiceProvider.GetService<IInteractionStatLogger>();

            statlogger.LogEvent(new InteractionEvent("ApplicationLoaded"));

            return Result.Succeeded;
        }

        private void InitialisePlugin(UIControlledApplication application, ServiceCollection serviceCollection)
        {
            try
            {
                // Settings are read using this assembly's location, the same assembly whose
                // location the ribbon receives.
                PluginSettings settings = SettingsLoader.LoadSettings(Assembly.GetExecutingAssembly().Location);

                serviceCollection.AddHelpers(application,settings);
                serviceCollection.SetupBase();
                serviceCollection.RegisterBase();
                serviceCollection.AddScoped<UIControlledApplication>(s => application);

                
            }
            catch (Exception e)
            {

                ServiceProvider?.GetService<ILogger>()?.LogError("Error in initialiser\r\n" + e.ToString());
                // On the first start there is no provider to log with yet, so the start fails with
                // the cause, which Revit reports, instead of going on without the services.
                throw;
            }
        }


        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
    }
}
