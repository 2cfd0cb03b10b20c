/*
 * Initialises the dock panels and toggles the Garnonex panel's visibility.
 */
namespace Garnonex.Plugin.Base.UI
{
    public interface IPluginUiController
    {
        void ToggleGarnonexPanel();

        void InitialiseDockPanels();
    }
}
