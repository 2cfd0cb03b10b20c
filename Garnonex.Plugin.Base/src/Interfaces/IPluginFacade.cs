/*
 * Gives access to the plugin's UI controller through a single property.
 */
using Garnonex.Plugin.Base.UI;

namespace Garnonex.Plugin.Base.Interfaces
{
    public interface IPluginFacade
    {
        IPluginUiController UiController { get; }
    }
}
