/*
 * Fluent builder whose steps return the builder for chaining until Build produces the Garnonex
 * panel.
 */
using Garnonex.Plugin.Base.Ribbon.Panels.Interfaces;

namespace Garnonex.Plugin.Base.Ribbon.Panels.Builders.Interfaces
{
    public interface IGarnonexPanelBuilder
    {
        IGarnonexPanelBuilder AddGarnonexPanelButton();

        IGarnonexPanelBuilder Init();

        IGarnonexPanel Build();
    }
}
