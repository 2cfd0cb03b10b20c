/*
 * Two-state switch for specification features, passed to a ribbon panel's SetFeatureMode.
 */
namespace Garnonex.Plugin.Base.Ribbon.Panels
{
    public enum SpecificationFeaturesModeEnum
    {
        Activate,
        Deactivate
    }
}
