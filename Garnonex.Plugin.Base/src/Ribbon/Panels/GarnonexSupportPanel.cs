/*
 * Keeps the support panel usable in family documents and ignores feature-mode changes. Skipping
 * the base behaviour means the update entry keeps the visibility set at build time.
 */
#region Usings

using Garnonex.Plugin.Base.Ribbon.Enums;
using Garnonex.Plugin.Base.Ribbon.Models;
using Garnonex.Plugin.Base.Ribbon.Panels.Interfaces;

#endregion

namespace Garnonex.Plugin.Base.Ribbon.Panels;

public class GarnonexSupportPanel : CustomRibbonPanel, IGarnonexSupportPanel
{

    public GarnonexSupportPanel(RibbonPanelItem context) : base(context)
    {
    }

    /// <summary>
    /// Unlike the base class, which hides the panel, this override enables it.
    /// </summary>
    public override void SetFamilyDocumentMode()
    {
        Panel.Enabled = true;
    }

    public override void SetFeatureMode(SpecificationFeaturesModeEnum featureMode)
    {
        //Do Nothing
    }
}
