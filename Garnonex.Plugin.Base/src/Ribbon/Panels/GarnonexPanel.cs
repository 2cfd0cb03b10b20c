/*
 * Applies feature mode to the panel only and leaves its individual items' Enabled and Visible
 * flags unchanged.
 */
#region Usings

using Garnonex.Plugin.Base.Ribbon.Enums;
using Garnonex.Plugin.Base.Ribbon.Models;
using Garnonex.Plugin.Base.Ribbon.Panels.Interfaces;

#endregion

namespace Garnonex.Plugin.Base.Ribbon.Panels;

public class GarnonexPanel : CustomRibbonPanel, IGarnonexPanel
{

    public GarnonexPanel(RibbonPanelItem context) : base(context)
    {
    }

    public override void SetFeatureMode(SpecificationFeaturesModeEnum featureMode)
    {
        Panel.Visible = true;
        Panel.Enabled = true;
    }
}
