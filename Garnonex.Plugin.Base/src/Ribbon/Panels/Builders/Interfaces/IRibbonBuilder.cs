/*
 * Fluent builder that adds the two Garnonex panels and returns a RibbonPanelVisitor from Build.
 */
namespace Garnonex.Plugin.Base.Ribbon.Panels.Builders.Interfaces
{
    public interface IRibbonBuilder
    {
        IRibbonBuilder Init();

        IRibbonBuilder AddGarnonexPanel(int version);

        IRibbonBuilder AddGarnonexSupportPanel();

        RibbonPanelVisitor Build();
    }
}
