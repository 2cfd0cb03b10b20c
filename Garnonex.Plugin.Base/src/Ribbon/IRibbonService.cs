using Garnonex.Plugin.Base.Ribbon.Panels;
using Autodesk.Revit.UI;

namespace Garnonex.Plugin.Base.Ribbon
{
    public interface IRibbonService
    {
        /// <summary>
        /// Call once at startup; assemblyPath locates the assembly that holds the button commands.
        /// </summary>
        void InitialiseQuavovexRibbon(UIControlledApplication application, string assemblyPath);

        void SetSpecificationFeaturesMode(SpecificationFeaturesModeEnum mode);
    }
}
