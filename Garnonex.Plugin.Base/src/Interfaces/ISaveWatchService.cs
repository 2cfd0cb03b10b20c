using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Garnonex.Plugin.Base.Interfaces
{
    /// <summary>
    /// Receives the document that was just saved.
    /// </summary>
    public delegate void ProjectSaved(Document document);

    public interface ISaveWatchService
    {
        /// <summary>
        /// Raised when a project is saved.
        /// </summary>
        event ProjectSaved ProjectSavedDelegate;

        /// <summary>
        /// Must run during application startup, while the UIControlledApplication is available,
        /// before ProjectSavedDelegate can fire.
        /// </summary>
        void Setup(UIControlledApplication uiApplication);
    }
}
