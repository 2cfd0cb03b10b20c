/*
 * Holds the plugin ribbon and tracks the current view mode and feature mode so that repeated
 * requests for the same mode do nothing. InitialiseQuavovexRibbon builds the panels the settings
 * allow and stores their visitor. Before that call, every mode method works on an empty visitor
 * and changes no panels. The Find method looks up a built item through the visitor, and the
 * virtual GetRibbonBuilder lets a subclass supply a different builder.
 */
#region Usings

using System;
using Garnonex.Plugin.Base.Application.Logging;
using Garnonex.Plugin.Base.Application.Settings;
using Garnonex.Plugin.Base.Ribbon.Enums;
using Garnonex.Plugin.Base.Ribbon.Panels;
using Garnonex.Plugin.Base.Ribbon.Panels.Builders;
using Garnonex.Plugin.Base.Ribbon.Panels.Builders.Interfaces;
using Garnonex.Plugin.Base.Versioning;
using Autodesk.Revit.UI;

#endregion

namespace Garnonex.Plugin.Base.Ribbon;

public class RibbonService : IRibbonService
{
    private readonly ILogger _logger;
    private readonly IContextualHelpProvider _helpProvider;
    private readonly PluginSettings _settings;
    private readonly IVersioningService _versioningService;
    private RibbonPanelVisitor _panelVisitor;
    private ViewMode _viewMode;
    private SpecificationFeaturesModeEnum _specificationFeaturesMode;

    public RibbonService(ILogger logger, PluginSettings settings, IVersioningService versioningService, IContextualHelpProvider helpProvider)
    {
        // An empty visitor lets mode calls made before InitialiseQuavovexRibbon run without a null
        // check.
        _panelVisitor = new RibbonPanelVisitor();
        _viewMode = ViewMode.Document;
        _specificationFeaturesMode = SpecificationFeaturesModeEnum.Activate;
        _logger = logger;
        _settings = settings;
        _versioningService = versioningService;
        _helpProvider = helpProvider;
    }

    public void InitialiseQuavovexRibbon(UIControlledApplication application, string assemblyPath)
    {
        // Replaces the empty visitor; mode changes made before this point are not replayed onto
        // the new panels.
        _panelVisitor = CreateQuavovexRibbon(application, assemblyPath);

        // The constructor already sets Activate, so on first initialisation this call returns at
        // the equality check and applies nothing to the panels.
        SetSpecificationFeaturesMode(SpecificationFeaturesModeEnum.Activate);
    }

    public void SetSpecificationFeaturesMode(SpecificationFeaturesModeEnum mode)
    {
        // An unchanged mode returns early, so panels are updated only when the mode actually
        // changes.
        if (mode == _specificationFeaturesMode) return;

        _panelVisitor.SetFeatureMode(mode);
        _specificationFeaturesMode = mode;
    }

    public void SetDocumentMode(ViewMode viewMode)
    {
        if (viewMode == _viewMode) return;

        // Family documents use each panel's family handling; for every other view mode, the stored
        // feature mode is reapplied. For example, going from Family back to Document calls
        // SetFeatureMode with the last mode that was kept.
        if (viewMode == ViewMode.Family)
        {
            _panelVisitor.SetFamilyDocumentMode();
        }
        else
        {
            _panelVisitor.SetFeatureMode(_specificationFeaturesMode);
        }
        // The mode is stored only after the panels are updated, so an exception from a panel
        // leaves the previous mode recorded.
        _viewMode = viewMode;
    }

    public void DisableRibbon(string reason)
    {
        // This is not tracked as a mode, so a later mode change can re-enable panels that were
        // disabled here.
        _panelVisitor.DisablePanels(reason);
    }

    public RibbonItem Find(QuavovexRibbonPanel panelKey, QuavovexRibbonItem key)
    {
        return _panelVisitor.FindItem(panelKey, key);
    }

    private RibbonPanelVisitor CreateQuavovexRibbon(UIControlledApplication application, string assemblyPath)
    {
        // VersionNumber is a string such as "2024", which becomes 2024; a non-numeric value makes
        // Convert.ToInt32 throw FormatException.
        int version = Convert.ToInt32(application.ControlledApplication.VersionNumber);

        IRibbonBuilder ribbonBuilder = GetRibbonBuilder(application, assemblyPath)
            .Init();

        // Each panel is built only when its settings flag is true; a panel that is not built is
        // absent from the visitor, and Find on it throws.
        if (_settings.Enable_Garnonex)
        {
            ribbonBuilder.AddGarnonexPanel(version);
        }

        if (_settings.Enable_GarnonexSupport)
        {
            ribbonBuilder.AddGarnonexSupportPanel();
        }

        return ribbonBuilder.Build();
    }

    protected virtual IRibbonBuilder GetRibbonBuilder(UIControlledApplication application, string assemblyPath)
    {
        return new RibbonBuilder(application, assemblyPath, _logger, _settings, _versioningService, _helpProvider);
    }

}
