namespace Garnonex.Plugin.Base.Ribbon.Panels.Interfaces
{
    public interface IGarnonexSupportPanel : ICustomRibbonPanel
    {
    }
}
