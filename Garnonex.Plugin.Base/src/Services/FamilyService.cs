/*
 * Loads Revit family files into the open model and lists a family's types. A single load returns
 * the loaded family's symbols through GetFamilySymbols. The batch loads check each path and record
 * each family, named by its file name without the extension, as loaded or failed. They report a
 * comma-separated list through loadResultStr. The interactive batch passes a dialog service and
 * the family name into each FamilyLoadOptions and reads its found and overwritten flags after the
 * load. A failed load of a family that is already present, as found by the case-insensitive
 * FamilyExistsInDocument, only shows an info message.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Garnonex.Plugin.Base.Interfaces;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Garnonex.Plugin.Base.RevitOverrides;
using Garnonex.Plugin.Base.Services.Errors;

namespace Garnonex.Plugin.Base.Services
{
    public class FamilyService : IFamilyService
    {
        
        /// <summary>
        /// Resolves each type id of the family through elementService. Ids that do not resolve to a
        /// FamilySymbol are skipped, so the list can be shorter than the number of ids.
        /// </summary>
        public virtual List<FamilySymbol> GetFamilySymbols(UIDocument uiDoc, IElementService elementService, Family family)
        {
            var famTypes = new List<FamilySymbol>();
            foreach (ElementId id in family.GetFamilySymbolIds())
            {
                var symbol = elementService.GetElementById(uiDoc.Document, id) as FamilySymbol;
                if (symbol != null)
                {
                    famTypes.Add(symbol);
                }
            }

            return famTypes;
        }

        /// <summary>
        /// Uses the LoadFamily overload without load options. When that call returns false, the
        /// result is an empty list and loadedFamily holds whatever LoadFamily set.
        /// </summary>
        public virtual List<FamilySymbol> LoadFamilyIntoModel(UIDocument uiDoc, IElementService elementService,            out Family loadedFamily, string location)
        {
            var famTypes = new List<FamilySymbol>();

            if (uiDoc.Document.LoadFamily(location, out loadedFamily))
            {
                famTypes = this.GetFamilySymbols(uiDoc, elementService, loadedFamily);
            }

            return famTypes;
        }

        /// <summary>
        /// A missing file and a load that returns false are both recorded as failures. Loading
        /// A.rfa and B.rfa without problems gives "A, B" and true.
        /// </summary>
        public virtual bool LoadFamiliesIntoModel(UIDocument uiDoc, string[] selectedFiles, out string loadResultStr)
        {
            loadResultStr = "";            
            List<string> failedToLoad = new List<string>();
            List<string> allLoadedNames = new List<string>();
            foreach (string file in selectedFiles)
            {
                string famName = Path.GetFileNameWithoutExtension(file);
                if (File.Exists(file))
                {
                    Family loadedFamily = null;

                    // The options are built with neither a dialog service nor a family name.
                    if (!uiDoc.Document.LoadFamily(file, new FamilyLoadOptions(null, null), out loadedFamily))
                    {
                        failedToLoad.Add(famName);
                    }
                    else
                    {
                        allLoadedNames.Add(famName);
                    }
                }
                else
                {
                   failedToLoad.Add(famName);
               
                }
            }

            // Failures take precedence: the string then lists only the failed names and the loaded
            // ones are not reported.
            if (failedToLoad.Count > 0)
            {
                loadResultStr = string.Join(", ", failedToLoad);
                return false;
            }

            loadResultStr = string.Join(", ", allLoadedNames);
            
            return true;
        }

        /// <summary>
        /// Compares lower-cased names, so "Door" matches "door". An exception during collection is
        /// treated as "not present".
        /// </summary>
        private bool FamilyExistsInDocument(Document doc, string famName)
        {
            try
            {
                var collector = new FilteredElementCollector(doc).OfClass(typeof(Family));
                var uFams = from f in collector where f.Name.ToLower() == famName.ToLower() select f;

                if (uFams.Count() > 0)
                {
                    return true;
                }
            }
            catch (System.Exception ex)
            {
                return false;
            }
            return false;
        }
        /// <summary>
        /// Works like LoadFamiliesIntoModel, but lets the load options interact through
        /// dialogService and sorts each result by the flags those options set.
        /// </summary>
        public virtual bool LoadFamiliesIntoModelInteractive(IErrorDailogService dialogService, UIDocument uiDoc, string[] selectedFiles, out string loadResultStr)
        {
            loadResultStr = "";
            List<string> failedToLoad = new List<string>();
            List<string> allLoadedNames = new List<string>();
            foreach (string file in selectedFiles)
            {
                string famName = Path.GetFileNameWithoutExtension(file);
                if (File.Exists(file))
                {
                    FamilyLoadOptions loadOptions = new FamilyLoadOptions(dialogService, famName) ;
                    Family loadedFamily = null;

                    // A failure counts only when LoadFamily returned false and the options did not
                    // mark the family as found. A same-named family already in the document only
                    // produces an info message and lands in neither list.
                    if (!uiDoc.Document.LoadFamily(file, loadOptions, out loadedFamily) && loadOptions._found == false)
                    {
                        if (FamilyExistsInDocument(uiDoc.Document, famName))
                        {
                            dialogService.ShowInfo(MessageTypeEnum.LoadTagsTheSameExists, famName);
                        }
                        else
                        {
                            failedToLoad.Add(famName);
                        }
                    }
                    else if(loadOptions._found == false || loadOptions._wasOverwritten == true)
                    {                        
                        allLoadedNames.Add(famName);
                    }
                }
                else
                {
                    failedToLoad.Add(famName);
                }
            }

            // True with an empty string means that no file failed and nothing was newly loaded or
            // overwritten.
            if (failedToLoad.Count > 0)
            {
                loadResultStr = string.Join(", ", failedToLoad);
                return false;
            }
            else if (allLoadedNames.Count > 0)
            {
                loadResultStr = string.Join(", ", allLoadedNames);
            }
            else
            {
                loadResultStr = "";
            }
            
            return true;
        }
    }
}
