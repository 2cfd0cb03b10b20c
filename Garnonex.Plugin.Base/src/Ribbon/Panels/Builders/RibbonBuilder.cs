/*
 * Creates the plugin's ribbon tab, then builds each requested panel through its own builder and
 * attaches the wrapped panels to one RibbonPanelVisitor, which Build returns. Init must run first
 * because both panel builders create their panels on the tab it creates. Both panel builders are
 * created in the constructor and share the same application, settings, logger and help provider.
 */
#region Usings

using Garnonex.Plugin.Base.Application.Logging;
using Garnonex.Plugin.Base.Application.Settings;
using Garnonex.Plugin.Base.Ribbon.Panels.Builders.Interfaces;
using Garnonex.Plugin.Base.Ribbon.Panels.Interfaces;
using Garnonex.Plugin.Base.Versioning;
using Autodesk.Revit.UI;

#endregion

namespace Garnonex.Plugin.Base.Ribbon.Panels.Builders;

public class RibbonBuilder : IRibbonBuilder
{
    private readonly UIControlledApplication _application;
    private readonly RibbonPanelVisitor _quavovexPanelGroup;
    protected IGarnonexPanelBuilder _garnonexPanelBuilder;
    protected IGarnonexSupportPanelBuilder _garnonexSupportPanelBuilder;
    protected PluginSettings _settings;

    public RibbonBuilder(UIControlledApplication application, string assemblyPath, ILogger logger, PluginSettings settings, IVersioningService versioningService, IContextualHelpProvider contextualHelp)
    {
        _application = application;
        _quavovexPanelGroup = new RibbonPanelVisitor();
        _settings = settings;
        _garnonexPanelBuilder = new GarnonexPanelBuilder(application, assemblyPath, logger, settings, contextualHelp);
        _garnonexSupportPanelBuilder = new GarnonexSupportPanelBuilder(application, assemblyPath, logger, settings, versioningService, contextualHelp);
    }

    public IRibbonBuilder Init()
    {
        // Panels are later created on this tab by name, so this call must come before any Add
        // panel method.
        _application.CreateRibbonTab(_settings.RibbonTabName);
        return this;
    }

    public IRibbonBuilder AddGarnonexPanel(int version)
    {
        IGarnonexPanel garnonexPanel = _garnonexPanelBuilder
            .Init()
            .AddGarnonexPanelButton()
            .Build();

        // Attach uses Dictionary.Add, so calling this method twice on one builder throws
        // ArgumentException for the duplicate key.
        _quavovexPanelGroup.Attach(garnonexPanel);

        return this;
    }

    public IRibbonBuilder AddGarnonexSupportPanel()
    {
        // The pulldown must be added before the update, about and feedback entries, or their
        // guards throw InvalidOperationException.
        IGarnonexSupportPanel supportPanel = _garnonexSupportPanelBuilder
            .Init()
            .AddSupportPullDownButton()
            .AddUpdateButton()
            .AddAboutButton()
            .AddFeedbackButton()
            .AddGarnonexTagsButton()
            .Build();

        _quavovexPanelGroup.Attach(supportPanel);

        return this;
    }

    /// <summary>
    /// Returns the same visitor instance each time, including any panels attached after an earlier
    /// call.
    /// </summary>
    public RibbonPanelVisitor Build()
    {
        return _quavovexPanelGroup;
    }
}
