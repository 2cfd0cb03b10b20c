/*
 * Fluent builder for the support panel. Init and each Add step return the builder, so buttons and
 * separators can be chained in the order wanted. Build then returns the finished
 * IGarnonexSupportPanel.
 */
using Garnonex.Plugin.Base.Ribbon.Panels.Interfaces;

namespace Garnonex.Plugin.Base.Ribbon.Panels.Builders.Interfaces
{
    public interface IGarnonexSupportPanelBuilder
    {
        IGarnonexSupportPanelBuilder Init();

        IGarnonexSupportPanelBuilder AddAboutButton();

        IGarnonexSupportPanelBuilder AddSeparator();

        IGarnonexSupportPanelBuilder AddSupportPullDownButton();

        IGarnonexSupportPanelBuilder AddUpdateButton();

        IGarnonexSupportPanelBuilder AddFeedbackButton();

        IGarnonexSupportPanelBuilder AddGarnonexTagsButton();

        IGarnonexSupportPanel Build();
    }
}
