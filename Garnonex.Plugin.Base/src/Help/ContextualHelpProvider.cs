using Autodesk.Revit.UI;
using Garnonex.Plugin.Base.Application.Settings;
using Garnonex.Plugin.Base.Ribbon;
using Garnonex.Plugin.Base.Ribbon.Enums;

namespace Garnonex.Plugin.Base.Help
{
    /// <summary>
    /// F1 on a ribbon item opens the feedback page for Feedback and the support page otherwise.
    /// </summary>
    public class ContextualHelpProvider : IContextualHelpProvider
    {
        private readonly PluginSettings _settings;
        private readonly UIControlledApplication _application;

        public ContextualHelpProvider(PluginSettings settings, UIControlledApplication application)
        {
            _settings = settings;
            _application = application;
        }

        public void SetContextualHelp(RibbonItem ribbonItem, QuavovexRibbonItem ribbonItemType)
        {
            string url = ribbonItemType == QuavovexRibbonItem.Feedback ? _settings.HelpLink_Feedback : _settings.HelpLink_Support;
            ribbonItem.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, url));
        }

        public void SetDefaultContextualHelp(string tabName)
        {
            foreach (RibbonPanel panel in _application.GetRibbonPanels(tabName))
            {
                foreach (RibbonItem item in panel.GetItems())
                {
                    item.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, _settings.HelpLink_Support));
                }
            }
        }
    }
}
