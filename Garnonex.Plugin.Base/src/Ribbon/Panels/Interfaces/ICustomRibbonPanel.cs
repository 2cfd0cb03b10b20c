/*
 * Common contract for a ribbon panel identified by its key. It looks up items by kind, disables
 * the panel with a tooltip and switches to family-document or feature modes.
 */
using Garnonex.Plugin.Base.Ribbon.Enums;
using Autodesk.Revit.UI;

namespace Garnonex.Plugin.Base.Ribbon.Panels.Interfaces
{
    public interface ICustomRibbonPanel
    {
        QuavovexRibbonPanel Key { get; }

        void Disable(string tooltip);

        RibbonItem FindItem(QuavovexRibbonItem item);

        void SetFamilyDocumentMode();

        void SetFeatureMode(SpecificationFeaturesModeEnum featureMode);
    }
}
