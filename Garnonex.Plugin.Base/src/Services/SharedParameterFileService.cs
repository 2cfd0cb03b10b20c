namespace Garnonex.Plugin.Base.Services
{
    using System.Linq;

    using Garnonex.Plugin.Base.Application.Settings;
    using Garnonex.Plugin.Base.Extensions;
    using Garnonex.Plugin.Base.Interfaces;

    using Autodesk.Revit.ApplicationServices;
    using Autodesk.Revit.DB;

    /// <summary>
    /// Wraps the application's shared-parameter file setting.
    /// </summary>
    public class SharedParameterFileService : ISharedParameterFileService
    {
        /// <summary>
        ///     The method will return the current file path used for the shared parameters
        /// </summary>
        public virtual string GetDefinitionFilepath(Application app)
        {
            return app.SharedParametersFilename;
        }

        /// <summary>
        ///     Sets the Shared Parameter file path so the system knows which file to pull parameters from.
        /// </summary>
        public virtual DefinitionFile SetDefinitionFilepath(Application app, string filePath)
        {
            // The path has to be set before opening, because OpenSharedParameterFile reads
            // whichever file is currently set.
            app.SharedParametersFilename = filePath;
            return app.OpenSharedParameterFile();
        }
    }
}
