/*
 * Identifies each ribbon button or pull-down the plugin creates. It is the key that
 * ICustomRibbonPanel.FindItem uses to look up items and that IContextualHelpProvider uses to
 * assign help.
 */
namespace Garnonex.Plugin.Base.Ribbon.Enums
{
    public enum QuavovexRibbonItem
    {
        DownloadNblObject,
        UpdateBIMObjects,
        AddBimObjectStandardProperties,
        AddBimObjectStandard,
        AddRevitTemplates,
        AddRevitTags,
        AddRevitSharedParameter,
        BimTools,
        Activate,
        ActivateQuavovexChorusFeatures,
        SpecFeaturesPullDown,
        DeactivateSpecFeatures,
        ViewQuavovexChorusPanel,
        Support,
        UpdatePlugin,
        About,
        Help,
        Feedback,
        ViewGarnonexPanel,
        LoadGarnonexTags
    }
}
