using Garnonex.Plugin.Base.Ribbon.Panels;
using Autodesk.Revit.UI;

namespace Garnonex.Plugin.Base.Ribbon
{
    public interface IRibbonService
    {
        /// <summary>
        /// Call once at startup; assembelyPath locates the assembly that holds the button commands.
        /// </summary>
        void InitialiseQuavovexRibbon(UIControlledApplication application, string assembelyPath);

        void SetSpecificationFeaturesMode(SpecificationFeaturesModeEnum mode);
    }
}
