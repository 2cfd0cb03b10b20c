using System;
using Garnonex.Plugin.Base.Panels;
using Garnonex.Plugin.Chorus.Base.Service;

namespace Garnonex.Plugin.Base.UI
{
    /// <summary>
    /// Registers the GarnonexSpec dockable panel and shows or hides it.
    /// </summary>
    public class PluginUiController : IPluginUiController
    {
        private readonly Func<PanelType, IDockablePanelService> _panels;

        public PluginUiController(Func<PanelType, IDockablePanelService> panels)
        {
            _panels = panels;
        }

        public void InitialiseDockPanels()
        {
            _panels(PanelType.Garnonex).Register();
        }

        public void ToggleGarnonexPanel()
        {
            IDockablePanelService panel = _panels(PanelType.Garnonex);
            if (panel.IsVisible == true)
            {
                panel.Hide();
            }
            else
            {
                panel.Show();
            }
        }
    }
}
