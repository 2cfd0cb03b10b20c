/*
 * Reads and sets the Revit application's shared-parameter definition file path. Setting the path
 * returns the resulting DefinitionFile.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;

namespace Garnonex.Plugin.Base.Interfaces
{
    public interface ISharedParameterFileService
    {
        string GetDefinitionFilepath(Autodesk.Revit.ApplicationServices.Application app);

        DefinitionFile SetDefinitionFilepath(Autodesk.Revit.ApplicationServices.Application app, string path);
    }
}
