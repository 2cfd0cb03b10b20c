/*
 * Builds the panel with a single button, which runs the panel-toggle command, and wraps the result
 * in a GarnonexPanel. Callers chain Init, then AddGarnonexPanelButton, then Build; each step
 * returns this builder, and Build uses the panel created by Init.
 */
using Garnonex.Plugin.Base.Application.Logging;
using Garnonex.Plugin.Base.Application.Settings;
using Garnonex.Plugin.Base.Ribbon.Enums;
using Garnonex.Plugin.Base.Ribbon.Panels.Builders.Interfaces;
using Garnonex.Plugin.Base.Ribbon.Panels.Interfaces;
using Autodesk.Revit.UI;

namespace Garnonex.Plugin.Base.Ribbon.Panels.Builders;

public class GarnonexPanelBuilder : BasePanelBuilder, IGarnonexPanelBuilder
{
    public GarnonexPanelBuilder(UIControlledApplication application, string assemblyPath, ILogger logger, PluginSettings settings, IContextualHelpProvider helpProvider) : base(application, assemblyPath, logger, settings, helpProvider)
    {
    }

    public virtual IGarnonexPanelBuilder Init()
    {
        // The panel's internal name is the enum name, which CustomRibbonPanel parses back into
        // QuavovexRibbonPanel; only the title is free text.
        AddPanel(QuavovexRibbonPanel.Garnonex, "GarnonexSpec");
        return this;
    }

    public virtual IGarnonexPanelBuilder AddGarnonexPanelButton()
    {
        // The button gets no small image and uses Garnonex.ico as its large image; the command
        // string is the full class name that Revit loads from the assembly path.
        AddPushButton(QuavovexRibbonItem.ViewGarnonexPanel,
                      "GarnonexSpec", 
                      "Garnonex.RevitPlugin.PluginInitialiser.ToggleGarnonexPanelCommand", 
                      "Collaborate with GarnonexSpec.", 
                      "", 
                      "Garnonex.ico");
        return this;
    }

    public IGarnonexPanel Build()
    {
        // The GarnonexPanel constructor parses the item names, so any item whose name is not a
        // QuavovexRibbonItem member makes this call throw.
        return new GarnonexPanel(base.Build());
    }
}
