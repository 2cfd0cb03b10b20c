/*
 * Registers the plugin's services with the dependency-injection container in three extension steps
 * that PluginInitialiser calls in order. The first adds instance-backed helpers that need the
 * Revit application and the loaded settings, the second adds the base services, and the third adds
 * the facade and the parameter service. Each step returns the same collection so the calls can
 * chain. Every registration is scoped, and the commands resolve straight from the root provider,
 * so each scoped service comes from the root scope and acts as one shared instance for the
 * session.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using Autodesk.Revit.UI;
using Garnonex.Plugin.Base.Application.Helpers;
using Garnonex.Plugin.Base.Ribbon;
using Garnonex.Plugin.Base.Help;
using Garnonex.Plugin.Base.Services;
using Garnonex.Plugin.Base.UI;
using Garnonex.Plugin.Base.Services.Errors;
using Garnonex.Plugin.Base.Application.Settings;
using Garnonex.Plugin.Base.Application.Logging;
using Garnonex.Plugin.Base.Panels;
using Garnonex.Plugin.Base.Versioning;
using Garnonex.Plugin.Base.Interfaces;
using Garnonex.Plugin.Base.Application.Helpers.FileReader;
using Garnonex.Plugin.Base.Panels.State;
using Garnonex.Plugin.Base.Application.UserSettings;
using Garnonex.Plugin.Chorus.Base.Service;
using selraDex.Plugin.Garnonex.Base.Controllers;
using selraDex.Plugin.Garnonex.Base;
using selraDex.Plugin.Garnonex.Base.Service;
using Garnonex.Plugin.Base.InteractionStats;

namespace Garnonex.RevitPlugin.PluginInitialiser
{
    public static class InjectionSetup
    {
        /// <summary>
        /// A scoped instance for a specific plugin eg Spec Master, Clash Master etc
        /// </summary>
        public static ServiceCollection AddHelpers(this ServiceCollection serviceCollection, UIControlledApplication application, PluginSettings settings)
        {

            // The lambda returns the settings object that was already loaded, so every resolution
            // yields that same instance rather than a new one.
            serviceCollection.AddScoped<PluginSettings>(s => settings);
            serviceCollection.AddScoped<DirectoryHelper>();
            serviceCollection.AddScoped<ILogger, Logger>();
            // AppState is built once here from the host name, Revit's version number, the plugin
            // version from the settings and a fixed list of names, and that single instance is
            // then handed out on every resolution.
            AppState appState = new AppState("Autodesk Revit", application.ControlledApplication.VersionNumber, settings.Version,  new string[] { "association", "selection", "objects", "verification" });
            serviceCollection.AddScoped<AppState>(s => appState);
            // Registering the Revit application lets services take it as a constructor argument.
            // PluginInitialiser registers the same object again after these steps, and GetService
            // returns the last registration.
            serviceCollection.AddScoped<UIControlledApplication>(s => application);

            return serviceCollection;
        }

        /// <summary>
        /// Setup for services that work with any plugin
        /// </summary>
        public static ServiceCollection SetupBase(this ServiceCollection serviceCollection)
        {

            
            // Each line maps an interface to its implementation. The container only builds an
            // implementation when it is first resolved, so a missing dependency only shows up at
            // that point.
            serviceCollection.AddScoped<IRibbonService, RibbonService>();
            serviceCollection.AddScoped<IContextualHelpProvider, ContextualHelpProvider>();
            serviceCollection.AddScoped<ISharedParameterFileService, SharedParameterFileService>();
            serviceCollection.AddScoped<IFamilyParameterService, FamilyParameterService>();
            serviceCollection.AddScoped<IFamilyService, FamilyService>();
            serviceCollection.AddScoped<IElementService, ElementService>();
            serviceCollection.AddScoped<ISelectionWatchService, SelectionWatchService>();
            serviceCollection.AddScoped<IVersioningService, VersioningService>();            
            serviceCollection.AddScoped<ISerializerWrapper, SerializerWrapper>();
            
            serviceCollection.AddScoped<IPluginUiController, PluginUiController>();
            serviceCollection.AddScoped<IUserTokenService, UserTokenService>();
            serviceCollection.AddScoped<ISaveWatchService, SaveWatchService>();
            serviceCollection.AddScoped<IInteractionStatLogger, GAInteractionStatLogger>();

            // Registered under its own type so that the panel factory below can resolve it
            // directly.
            serviceCollection.AddScoped<GarnonexPanelService>();

            // Factory that maps a panel type to its dockable panel service. Only
            // PanelType.Garnonex is mapped; any other type yields null, so callers need to check
            // the result.
            serviceCollection.AddScoped<Func<PanelType, IDockablePanelService>>(serviceProvider =>
            {
                // Each call resolves from the provider that built the factory, so with the root
                // provider, repeated calls for PanelType.Garnonex return the same panel service.
                return (panelType) =>
                {
                    if (panelType == PanelType.Garnonex)
                        return serviceProvider.GetService<GarnonexPanelService>();

                
                    return null;

                };
            });
            serviceCollection.AddScoped<IGarnonexScriptingObjectService, GarnonexScriptingObjectService>();
            serviceCollection.AddScoped<IGarnonexRevitDocumentService, GarnonexRevitDocumentService>();

            serviceCollection.AddScoped<IFileParser, FileParser>();

            
            serviceCollection.AddScoped<IUserSettings, UserSettings>();
            serviceCollection.AddScoped<IGarnonexRevitDocumentController, GarnonexRevitApplicationController>();
            serviceCollection.AddScoped<IErrorDailogService, ErrorDailogService>();
            serviceCollection.AddScoped<IDebugConsoleService, DebugConsoleService>();


            return serviceCollection;
        }

        /// <summary>
        /// Registers the facade that PluginInitialiser resolves at startup to reach the UI
        /// controller, plus the parameter service; the initialiser runs this step after SetupBase.
        /// </summary>
        public static ServiceCollection RegisterBase(this ServiceCollection serviceCollection)
        {

            serviceCollection.AddScoped<IPluginFacade, PluginFacade>();
            serviceCollection.AddScoped<IParametersService, ParameterService>();
            return serviceCollection;
        }
    }
}
