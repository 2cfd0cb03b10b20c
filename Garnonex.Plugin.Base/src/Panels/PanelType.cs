/*
 * Names the plugin's panel kinds; Garnonex is the only member.
 */
namespace Garnonex.Plugin.Base.Panels
{
    public enum PanelType
    {
        Garnonex
    }
}
