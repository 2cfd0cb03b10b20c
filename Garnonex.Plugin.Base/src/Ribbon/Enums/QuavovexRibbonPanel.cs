/*
 * Keys identifying each ribbon panel, as exposed by ICustomRibbonPanel.Key.
 */
namespace Garnonex.Plugin.Base.Ribbon.Enums
{
    public enum QuavovexRibbonPanel
    {
        Source,
        BimObjectStandard,
        Chorus,
        Support,
        Garnonex,
        GarnonexSupport
    }
}
