/*
 * Contract for loading Revit families into a model and reading their symbols. The single-family
 * load returns the symbols and passes the loaded Family back through an out parameter. The
 * multi-file loads report success as a bool and pass an error message back through an out
 * parameter.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Garnonex.Plugin.Base.Application.Logging;
using Garnonex.Plugin.Base.Services.Errors;

namespace Garnonex.Plugin.Base.Interfaces
{
    public interface IFamilyService
    {
        List<FamilySymbol> LoadFamilyIntoModel(
            UIDocument uiDoc,
            IElementService elementInterface,
            out Family loadedFamily,
            string location);

        List<FamilySymbol> GetFamilySymbols(
            UIDocument uiDoc,
            IElementService elementInterface,
            Family family);

        bool LoadFamiliesIntoModel(UIDocument uiDoc, string[] selectedFiles, out string errorMessage);

        /// <summary>
        /// Same as LoadFamiliesIntoModel, but can show messages to the user through dialogService.
        /// </summary>
        bool LoadFamiliesIntoModelInteractive(IErrorDailogService dialogService, UIDocument uiDoc, string[] selectedFiles, out string errorMessage);
    }
}
