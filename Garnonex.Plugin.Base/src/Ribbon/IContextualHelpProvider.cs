/*
 * Attaches contextual help to a ribbon item chosen by its QuavovexRibbonItem kind, or sets default
 * help for a whole tab.
 */
using Garnonex.Plugin.Base.Ribbon.Enums;
using Autodesk.Revit.UI;

namespace Garnonex.Plugin.Base.Ribbon
{
    public interface IContextualHelpProvider
    {
        void SetContextualHelp(RibbonItem ribbonItem, QuavovexRibbonItem ribbonItemType);

        void SetDefaultContextualHelp(string tabName);
    }
}
