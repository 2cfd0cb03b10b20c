namespace Garnonex.Plugin.Base.Ribbon.Panels.Interfaces
{
    public interface IGarnonexPanel : ICustomRibbonPanel
    {
    }
}
