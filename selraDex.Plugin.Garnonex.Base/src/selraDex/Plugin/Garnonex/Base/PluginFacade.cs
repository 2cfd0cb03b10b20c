using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Exception = System.Exception;

namespace selraDex.Plugin.Garnonex.Base
{
    /// <summary>
    /// selraDex application's primary facade to the plugin. Acting as an entry point.
    /// </summary>
    public class PluginFacade : global::Garnonex.Plugin.Base.Interfaces.IPluginFacade
    {
        /// <inheritdoc />
        public global::Garnonex.Plugin.Base.UI.IPluginUiController UiController { get; }
        
        /// <summary>
        /// Initializes a new instance of the PluginFacade class.
        /// </summary>
        /// <param name="uiController">Instance of Garnonex's UI controller.</param>
        /// <param name="documentController">Instance of Garnonex's Document controller.</param>
        public PluginFacade(
            global::Garnonex.Plugin.Base.UI.IPluginUiController uiController,
            Controllers.IGarnonexRevitDocumentController documentController)
        {
            // The document controller argument is accepted but not stored; only the UI controller
            // is kept.
            UiController = uiController;
        }
    }
}
