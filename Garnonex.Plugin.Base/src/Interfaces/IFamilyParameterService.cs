/*
 * Contract for adding, setting and removing parameters in a Revit family document, each returning
 * a Result that reports the outcome.
 */
using elteTec.Common.Result;
using Autodesk.Revit.DB;

namespace Garnonex.Plugin.Base.Interfaces
{
    public interface IFamilyParameterService
    {
        Result RemoveParameter(Document doc, string name);
        Result AddParameter(Document doc, ParameterInfo parameterInfo, string parameterFile);
        Result SetParameter(Document doc, ParameterInfo paramInfo);
    }
}
