/*
 * Contract for reading, writing and clearing Revit element parameters, binding a parameter to a
 * category, setting or removing project information and converting values by unit. A single
 * parameter is passed as a ParameterInfo, which GetParameterInfo builds from a name, a value and a
 * bind type string.
 */
namespace Garnonex.Plugin.Base.Interfaces
{
    using System.Collections.Generic;
    using Garnonex.Plugin.Base.Services.Errors;
    using elteTec.Common.Result;
    using Autodesk.Revit.DB;
    using Garnonex.Plugin.Base.Application.Logging;

    public interface IParametersService
    {
        /// <summary>
        /// With bHandleTransaction false the caller must already have a transaction open.
        /// bSuppressError stops errors from being shown to the user.
        /// </summary>
        bool SetParameter(
            Document doc,
            Element elem,
            ParameterInfo parameterInfo,
            bool bHandleTransaction = true,
            bool bSuppressError = false);

        bool ClearParameter(
            Document doc,
            Element elem,
            ParameterInfo parameterInfo,
            bool bHandleTransaction = true,
            bool bSuppressError = false);

        /// <summary>
        /// These methods take name-to-value maps so several parameters are handled in one call.
        /// </summary>
        void SetParametersValues(Document doc, Element elem, Dictionary<string, string> paramName2Value);

        void ClearParametersValues(Document doc, Element elem, Dictionary<string, string> paramName2Value);

        void GetParametersValues(Document doc, Element elem, Dictionary<string, string> paramName2Value);

        /// <summary>
        /// addMaterialSuffix is on by default, so callers that want the bare name must pass false.
        /// </summary>
        ParameterInfo GetParameterInfo(string name, string value, string bindType,
            bool addMaterialSuffix = true);

        Parameter GetParameter(Element element, string paramName, string bindType);

        /// <summary>
        /// overrideBindType defaults to null, so callers that omit it leave the bind type to the
        /// implementation.
        /// </summary>
        string GetParameterValue(Element elem, string paramName, string overrideBindType = null);

        string GetBIMCertificationParameterValue(Element element);

        /// <summary>
        /// Unlike the bool setters, binding reports its outcome as a Result.
        /// </summary>
        Result BindParameterToCategory(
            Document document,
            Category category,
            ParameterInfo paramInfo,
            string sharedParameter);

        SourceIdentification GetQUAVOVEXSourceIdentification(Element selectedElement);

        double ConvertToUnit(double value, ForgeTypeId displayType);

        /// <summary>
        /// Both project-info methods report success as a bool.
        /// </summary>
        bool SetProjectInfo(Document doc, string projectId, string projectName);

        bool RemoveProjectInfo(Document doc);

        /// <summary>
        /// Returns object, so callers must cast the result to the type they expect.
        /// </summary>
        object GetParameterType(string parameterType);
    }
}
