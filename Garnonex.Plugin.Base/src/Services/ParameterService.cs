/*
 * Reads, writes, clears, binds and removes Revit element parameters by name, and decides whether
 * each one lives on the element itself or on its type. A write goes through SetParameter. If the
 * parameter is missing, SetParameter first binds it through AddParameter, BindParameterToCategory
 * and BindParameter, which switch the application's shared parameter file to the installed one and
 * then restore the previous path. A parameter found not to be shared is rebuilt by FixParameter
 * before the value is written. The mutators take bHandleTransaction: when it is true they open and
 * finish their own transaction, and when it is false the caller must already hold one open. The
 * batch methods open one transaction and call the single-parameter methods with bHandleTransaction
 * false.
 */
using Garnonex.Plugin.Base.Application.Logging;
using Garnonex.Plugin.Base.Application.Settings;
using Garnonex.Plugin.Base.Interfaces;
using Garnonex.Plugin.Base.RevitOverrides;
using Garnonex.Plugin.Base.Services.Errors;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Authentication;
using elteTec.Common.Result;

namespace Garnonex.Plugin.Base.Services
{
    /// <summary>
    /// Keeps no state of its own beyond the injected services, which are assigned once in the
    /// constructor and only read afterwards.
    /// </summary>
    public class ParameterService : IParametersService
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Used to read the application's current shared parameter file path and to switch it
        /// temporarily to the installed file while a definition is looked up and bound.
        /// </summary>
        private readonly ISharedParameterFileService _revitDefinitionInterface;
        /// <summary>
        /// Used only by FixParameter, which rebuilds a parameter inside an opened family document.
        /// </summary>
        private readonly IFamilyParameterService _familyParameterService;
        /// <summary>
        /// Supplies InstalledSharedParameterFile, the file that every binding and every family
        /// parameter rebuild reads definitions from.
        /// </summary>
        private readonly PluginSettings _settings;
        /// <summary>
        /// Shows error dialogs from ClearParameter and SetParameter unless the caller passes
        /// bSuppressError true; errors are logged either way.
        /// </summary>
        private readonly IErrorDailogService _errorDailogService;

        public ParameterService(ILogger logger,
            ISharedParameterFileService revitDefinitionInterface,
            IFamilyParameterService familyParameterService,
            PluginSettings pluginSettings,
            IErrorDailogService errorDailogService)
        {
            _logger = logger;
            _revitDefinitionInterface = revitDefinitionInterface;
            _familyParameterService = familyParameterService;
            _settings = pluginSettings;
            _errorDailogService = errorDailogService;
        }

        #region Parameter Manipulation

        /// <summary>
        /// Instance-bound parameters get the "_mtrl" suffix once, so "Finish" becomes "Finish_mtrl"
        /// and "Finish_mtrl" is left as it is. Type-bound names, or calls with addMaterialSuffix
        /// false, keep the name as given.
        /// </summary>
        public virtual ParameterInfo GetParameterInfo(string name, string value, string bindType, bool addMaterialSuffix = true)
        {
            if (bindType == "Instance" && addMaterialSuffix)
            {
                if (!name.EndsWith("_mtrl"))
                {
                    name += "_mtrl";
                }
            }

            // Every info gets the same fixed trailing arguments, including the text spec and the
            // General group, so only the name, value and bind type vary between calls.
            return new ParameterInfo(name, value, bindType, "GarnonexSpec", SpecTypeId.String.Text, GroupTypeId.General);
        }

        /// <summary>
        /// Materials map to "Instance", so GetParameterInfo adds the "_mtrl" suffix and the
        /// parameter is read from the material itself. Every other element maps to "Type", so
        /// GetTypeParameters redirects to the element's type.
        /// </summary>
        private static string GetBindType(Element element)
        {
            if (element is Material)
            {
                return "Instance";
            }
            else
            {
                return "Type";
            }
        }

        /// <summary>
        /// Before clearing, the parameter's current display value is copied into
        /// parameterInfo.Value, which is how ClearParametersValues learns what was there. If the
        /// parameter has no value or doesn't exist, Value keeps whatever the caller passed. Any
        /// exception yields false after logging.
        /// </summary>
        public virtual bool ClearParameter(Document doc, Element elem, ParameterInfo parameterInfo, bool bHandleTransaction = true, bool bSuppressError = false)
        {
            Transaction transaction = null;
            if (bHandleTransaction)
            {
                // The transaction exists only when this method manages it. It stays null
                // otherwise, so every later use is guarded by the same flag.
                transaction = new Transaction(doc, "Clear parameter: " + parameterInfo.Name);
            }

            try
            {
                if (bHandleTransaction)
                {
                    transaction.Start("Clear parameter: " + parameterInfo.Name);
                }

                Parameter parm = GetParameter(elem, parameterInfo.Name, parameterInfo.BindType);
                if (parm != null)
                {
                    if (parm.HasValue)
                    {
                        parameterInfo.Value = parm.AsValueString();
                    }
                    try
                    {
                        // If ClearValue throws, the value is overwritten with an empty string
                        // instead. If that also throws, the outer catch rolls back and returns
                        // false.
                        parm.ClearValue();
                    }
                    catch (System.Exception)
                    {
                        parm.SetValueString("");
                    }
                }

                if (bHandleTransaction)
                {
                    transaction.Commit();
                }
            }
            catch (System.Exception e)
            {
                if (bHandleTransaction)
                {
                    transaction.RollBack();
                }
                if (!bSuppressError)
                {
                    // ReadOnlyException is the System.Data type, which SetParameter throws for
                    // read-only parameters. It selects the read-only message, and every other
                    // exception is reported as an invalid value.
                    if (e is ReadOnlyException)
                    {
                        _errorDailogService.ShowError(MessageTypeEnum.ParamReadOnlyError, e);
                    }
                    else
                    {
                        _errorDailogService.ShowError(MessageTypeEnum.InvalidValue, e);
                    }
                }

                // Logging happens even when the dialog is suppressed.
                _logger.LogError(e.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false on failure instead of throwing. When bHandleTransaction is false the
        /// caller must already have an open transaction, and a parameter that is not shared is then
        /// left unchanged.
        /// </summary>
        public virtual bool SetParameter(Document doc, Element elem, ParameterInfo parameterInfo, bool bHandleTransaction = true, bool bSuppressError = false)
        {
            // A missing parameter is bound first. With bHandleTransaction true, AddParameter runs
            // and commits its own transaction before this method's transaction starts. With false,
            // the binding happens inside the caller's transaction.
            if (GetParameterObject(elem, parameterInfo.BindType, parameterInfo.Name) == null)
            {
                if (!AddParameter(doc, elem, parameterInfo, bHandleTransaction, bSuppressError))
                {
                    return false;
                }
            }

            Transaction transaction = null;
            if (bHandleTransaction)
            {
                transaction = new Transaction(doc, "Set parameter: " + parameterInfo.Name);
            }

            try
            {
                if (bHandleTransaction)
                {
                    transaction.Start("Set parameter: " + parameterInfo.Name);
                }

                // When the parameter can't be found here, parm is null. IsSharedParameter then
                // also returns false, because reading GUID on null throws inside its try.
                Parameter parm = GetParameter(elem, parameterInfo.Name, parameterInfo.BindType);
                //  Handle the old parameters
                if (!IsSharedParameter(parm))
                {
                    // The own transaction is rolled back and disposed so that FixParameter can run
                    // its own transactions. Afterwards the parameter is fetched again, because the
                    // old Parameter object belonged to the removed binding.
                    if (bHandleTransaction)
                    {
                        transaction.RollBack();
                        transaction.Dispose();

                        if (!FixParameter(doc, elem, parameterInfo))
                        {
                            return false;
                        }

                        parm = GetParameter(elem, parameterInfo.Name, parameterInfo.BindType);
                        // The name is supplied to Start on the next line rather than to the
                        // constructor.
                        transaction = new Transaction(doc);
                        transaction.Start("Set parameter: " + parameterInfo.Name);
                    }
                    else
                    {
                        // Without an own transaction the parameter can't be rebuilt, so false is
                        // returned without a dialog or a log entry.
                        return false;
                    }
                }
                if (parm != null)
                {
                    if (parm.IsReadOnly)
                    {
                        // Thrown so that the catch below shows the read-only message and returns
                        // false.
                        throw new System.Data.ReadOnlyException();
                    }

                    switch (parm.StorageType)
                    {
                        case StorageType.String:
                            parm.Set(parameterInfo.Value);
                            break;
                        case StorageType.Integer:
                            // TryParse failures silently store 0. For example "12" stores 12,
                            // while "12a" or "" store 0.
                            int i = 0;
                            int.TryParse(parameterInfo.Value, out i);
                            parm.Set(i);
                            break;
                        case StorageType.ElementId:
                            // Unlike the integer and double branches, a non-numeric value here
                            // makes Convert.ToInt64 throw. The catch then reports it as an invalid
                            // value.
                            parm.Set(new ElementId(Convert.ToInt64(parameterInfo.Value)));
                            break;
                        case StorageType.Double:
                            double d = 0;
                            // double.TryParse uses the current culture, so "1.5" parses to 1.5 in
                            // a culture with a decimal point but fails and stores 0 in one that
                            // uses a comma. The number is stored as given, with no unit
                            // conversion.
                            double.TryParse(parameterInfo.Value, out d);
                            parm.Set(d);
                            break;
                        // Nothing is written for StorageType.None, yet the method still commits
                        // and returns true.
                        case StorageType.None:
                            //nothing to do
                            break;
                    }
                }

                if (bHandleTransaction)
                {
                    transaction.Commit();
                }
            }
            catch (System.Exception e)
            {
                if (bHandleTransaction)
                {
                    transaction.RollBack();
                }
                if (!bSuppressError)
                {
                    if (e is ReadOnlyException)
                    {
                        _errorDailogService.ShowError(MessageTypeEnum.ParamReadOnlyError, e);
                    }
                    else
                    {
                        _errorDailogService.ShowError(MessageTypeEnum.InvalidValue, e);
                    }
                }

                _logger.LogError(e.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// All writes share one transaction. SetParameter reports failures as false rather than
        /// throwing, so a failed key neither stops the loop nor rolls back the other keys. Because
        /// bHandleTransaction is false, parameters that aren't shared are skipped rather than
        /// rebuilt.
        /// </summary>
        public virtual void SetParametersValues(Document doc, Element elem, Dictionary<string, string> paramName2Value)
        {
            string bindType = ParameterService.GetBindType(elem);
            Transaction transaction = new Transaction(doc, "Set parameters");
            try
            {
                transaction.Start();
                foreach (KeyValuePair<string, string> kv in paramName2Value)
                {
                    string paramName = kv.Key;
                    string value = kv.Value;

                    // For a material, the key "Finish" writes "Finish_mtrl" on the material. For a
                    // wall, "Finish" is written on the wall's type.
                    ParameterInfo paramInfo = GetParameterInfo(paramName, value, bindType, addMaterialSuffix: true);

                    SetParameter(doc, elem, paramInfo, bHandleTransaction: false, bSuppressError: false);
                }
                transaction.Commit();
            }
            catch (System.Exception)
            {
                transaction.RollBack();
                throw;
            }
        }

        /// <summary>
        /// On return the dictionary holds the previous display values under the original keys. For
        /// example, {"Finish": "x"} on a material whose "Finish_mtrl" held "Oak" becomes {"Finish":
        /// "Oak"}, and a missing or empty parameter maps to "".
        /// </summary>
        public virtual void ClearParametersValues(Document doc, Element elem, Dictionary<string, string> paramName2Value)
        {
            string bindType = ParameterService.GetBindType(elem);
            Transaction transaction = new Transaction(doc, "Clear parameters");
            try
            {
                Dictionary<string, string> lastValue = new Dictionary<string, string>();
                transaction.Start();
                foreach (var pair in paramName2Value)
                {
                    string paramName = pair.Key; //pair.Value doesn't matter value will be empty

                    ParameterInfo paramInfo = GetParameterInfo(name: paramName, value: "", bindType, addMaterialSuffix: true);

                    // A failed clear returns false without throwing, so the shared transaction
                    // still commits the other clears.
                    ClearParameter(doc, elem, paramInfo, bHandleTransaction: false, bSuppressError: false);

                    // The old values are collected in a separate dictionary, because assigning
                    // into paramName2Value while the foreach enumerates it would throw
                    // InvalidOperationException.
                    lastValue[paramName] = paramInfo.Value;
                }
                transaction.Commit();

                // The caller's dictionary is replaced only after a successful commit, so it is
                // left unchanged when an exception propagates.
                paramName2Value.Clear();
                foreach (var pair in lastValue)
                {
                    paramName2Value[pair.Key] = pair.Value;
                }
            }
            catch (System.Exception)
            {
                transaction.RollBack();
                throw;
            }
        }

        /// <summary>
        /// Reads only, so no transaction is opened. Each key is resolved the same way as in
        /// SetParametersValues, and its entry is replaced by the display value or by "" when the
        /// parameter is missing or has no value.
        /// </summary>
        public virtual void GetParametersValues(Document doc, Element elem, Dictionary<string, string> paramName2Value)
        {
            var out_paramName2Value = new Dictionary<string, string>();
            string bindType = ParameterService.GetBindType(elem);
            try
            {
                foreach (KeyValuePair<string, string> kv in paramName2Value)
                {
                    string paramName = kv.Key;

                    ParameterInfo paramInfo = GetParameterInfo(name: paramName, value: "", bindType, addMaterialSuffix: true);

                    Parameter parameter = GetParameter(element: elem, paramInfo.Name, paramInfo.BindType);
                    if (parameter != null && parameter.HasValue)
                    {
                        paramInfo.Value = parameter.AsValueString();
                    }
                    out_paramName2Value[paramName] = paramInfo.Value;
                }

                paramName2Value.Clear();
                // The results are copied back after enumeration for the same reason as in
                // ClearParametersValues.
                foreach (var pair in out_paramName2Value)
                {
                    paramName2Value[pair.Key] = pair.Value;
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Each value is read through GetParameterValue, so it comes from the element's type, or
        /// from the material with "_mtrl" appended. Null is returned only when both the
        /// certification and the instance id are empty. An object is still returned when only the
        /// variant or object id is empty.
        /// </summary>
        public SourceIdentification GetQUAVOVEXSourceIdentification(Element selectedElement)
        {
            string bimCertification = GetBIMCertificationParameterValue(selectedElement);
            string quavovexInstanceId = GetParameterValue(selectedElement, "QUAVOVEXInstanceId");
            string quavovexVariantId = GetParameterValue(selectedElement, "QUAVOVEXVariantId");
            string quavovexObjectId = GetParameterValue(selectedElement, "QUAVOVEXObjectId");
            if (string.IsNullOrEmpty(bimCertification) && string.IsNullOrEmpty(quavovexInstanceId))
            {
                return null;
            }

            var result = new SourceIdentification
            {
                InstanceId = quavovexInstanceId,
                VariantId = quavovexVariantId,
                ObjectId = quavovexObjectId,
                Certification = bimCertification
            };
            return result;

        }

        /// <summary>
        /// Returns false, without throwing, on any failure. A transaction it started is rolled back
        /// on failure, including when the type element cannot be found.
        /// </summary>
        protected virtual bool AddParameter(Document doc, Element elem, ParameterInfo paramInfo, bool bHandleTransaction = true, bool bSuppressError = false)
        {
            bool bSuccess = false;

            Transaction transaction = null;
            if (bHandleTransaction)
            {
                transaction = new Transaction(doc, "Add a parameter: " + paramInfo.Name);
            }
            try
            {
                if (bHandleTransaction)
                {
                    transaction.Start();
                }
                // With bind type "Type" on an instance, the parameter is bound to the type's
                // category in the type's document.
                Element typeElem = GetTypeParameters(elem, paramInfo.BindType);
                if (typeElem == null)
                {
                    if (bHandleTransaction)
                    {
                        transaction.RollBack();
                    }
                    return false;
                }

                // The binding is written inside the current transaction, either this method's own
                // or the caller's. The shared parameter file path is restored by
                // BindParameterToCategory before it returns.
                Result result = BindParameterToCategory(typeElem.Document, category: typeElem.Category, paramInfo, _settings.InstalledSharedParameterFile);
                if (result.IsSucceeded)
                {
                    if (bHandleTransaction)
                    {
                        transaction.Commit();
                    }
                    bSuccess = true;
                }
                else
                {
                    if (bHandleTransaction)
                    {
                        transaction.RollBack();
                    }
                }
            }
            catch (System.Exception e)
            {
                if (bHandleTransaction)
                {
                    transaction.RollBack();
                }

                // Exceptions are only logged, never shown, and the method returns false through
                // bSuccess.
                _logger.LogError("Error Adding parameter: " + e.ToString());
            }
            return bSuccess;
        }


        /// <summary>
        /// Returns the element that holds the parameter: the element's type for a "Type" binding on
        /// an element that isn't itself a type, and the element itself otherwise. The result is
        /// null when the type lookup yields nothing that is an ElementType.
        /// </summary>
        protected virtual Element GetTypeParameters(Element elem, string bindType)
        {
            if (!(elem is ElementType) && bindType == "Type")
            {
                ElementId idType = elem.GetTypeId();
                return elem.Document.GetElement(idType) as ElementType;
            }
            return elem;
        }


        public Result BindParameterToCategory(Document document, Category category, ParameterInfo paramInfo, string sharedParamFileLocation)
        {
            // The set holds just the one category, so each call binds the parameter to the
            // category of a single element.
            CategorySet mySet = document.Application.Create.NewCategorySet();
            mySet.Insert(category);

            // The current path is saved before SetDefinitionFilepath switches to the installed
            // file and returns it opened. Both return paths below restore the saved path.
            string projectFilePath = _revitDefinitionInterface.GetDefinitionFilepath(document.Application);
            DefinitionFile definitionFile = _revitDefinitionInterface.SetDefinitionFilepath(document.Application, sharedParamFileLocation);
            Definition definition = GetDefinition(definitionFile, paramInfo.Name);

            // If the definition is not found the previous file path is restored before returning.
            if (definition == null)
            {
                _revitDefinitionInterface.SetDefinitionFilepath(document.Application, projectFilePath);
                _logger.LogError("Failed to get external definition for " + paramInfo.Name);
                return Result.OperationFailure("Could not find external definition for " + paramInfo.Name, exception: null);
            }

            // Binds into the document's parameter binding map, which applies to every element of
            // the category, not only the one passed to AddParameter.
            Result res = BindParameter(document, mySet, definition, paramInfo, document.ParameterBindings);
            _revitDefinitionInterface.SetDefinitionFilepath(document.Application, projectFilePath);

            if (!res.IsSucceeded)
            {
                // InheritErrorFrom passes the inner failure on to the caller.
                return Result.InheritErrorFrom(res);
            }
            return Result.Success();
        }

        /// <summary>
        /// An existing binding for the definition is widened with the new categories and
        /// re-inserted, while an absent one gets a fresh type or instance binding. If the existing
        /// binding is of the other kind, the as-cast gives null, the member access throws, and the
        /// catch returns a failed Result.
        /// </summary>
        protected virtual Result BindParameter(Document doc, CategorySet catSet, Definition def, ParameterInfo paramInfo, BindingMap map)
        {
            bool success = false;
            try
            {
                Binding binding = map[def];
                // If the shared param already exists...
                if (binding != null)
                {

                    if (paramInfo.BindType == "Type")
                    {
                        binding = binding as TypeBinding;

                        foreach (Category mycategory in catSet)
                        {
                            ((TypeBinding)binding).Categories.Insert(mycategory);
                        }
                    }
                    else
                    {
                        binding = binding as InstanceBinding;
                        foreach (Category myCategory in catSet)
                        {
                            ((InstanceBinding)binding).Categories.Insert(myCategory);
                        }
                    }
                    // ReInsert returns false rather than throwing on refusal, which the success
                    // check below turns into a failed Result.
                    success = map.ReInsert(def, binding, paramInfo.BuiltInParameterGroup);
                }
                // If the shared param doesn't exist...
                else
                {
                    if (paramInfo.BindType == "Type")
                    {
                        binding = doc.Application.Create.NewTypeBinding(catSet);
                    }
                    else
                    {
                        binding = doc.Application.Create.NewInstanceBinding(catSet);
                    }
                    // Insert likewise returns false on refusal.
                    success = map.Insert(def, binding, paramInfo.BuiltInParameterGroup);
                }
            }
            catch (System.Exception e)
            {
                _logger.LogError("Error binding parameter " + e.ToString());
                return Result.OperationFailure("Failed to bind parameter", e);
            }
            if (!success)
            {
                return Result.OperationFailure("Failed to bind parameter", exception: null);
            }
            return Result.Success();
        }


        /// <summary>
        /// Groups are searched in order and the first group containing the name wins. The result is
        /// null when no group has it.
        /// </summary>
        protected virtual Definition GetDefinition(DefinitionFile defFile, string paramName)
        {
            Definition definition = null;
            foreach (DefinitionGroup dG in defFile.Groups)
            {
                definition = dG.Definitions[paramName];
                if (definition != null)
                {
                    if (definition is ExternalDefinition externalDefinition)
                    {
                        // HideWhenNoValue is set on the definition that is about to be bound, so
                        // the parameter is hidden on elements where it has no value.
                        externalDefinition.HideWhenNoValue = true;
                    }
                    break;
                }
            }
            return definition;
        }

        /// <summary>
        /// pDataType is expected to hold a ForgeTypeId, such as the result of GetParameterType. Any
        /// other object type makes the cast throw InvalidCastException.
        /// </summary>
        public virtual Definition CreateDefinition(DefinitionGroup sharedParameterGroup, string paramName, object pDataType)
        {
            ExternalDefinitionCreationOptions option = new ExternalDefinitionCreationOptions(paramName, (ForgeTypeId)pDataType);
            option.HideWhenNoValue = true;
            return sharedParameterGroup.Definitions.Create(option);
        }

        /// <summary>
        /// Takes the bind type before the name, unlike GetParameter, and forwards to GetParameter
        /// with the arguments reordered.
        /// </summary>
        protected virtual Parameter GetParameterObject(Element elem, string bindType, string paramName)
        {
            return GetParameter(elem, paramName, bindType);
        }

        public virtual Parameter GetParameter(Element element, string paramName, string bindType)
        {
            Element typeElem = GetTypeParameters(element, bindType);

            if (typeElem != null)
            {
                // GetParameters returns every parameter with that name, and the first one is used.
                // An empty result gives null.
                return typeElem.GetParameters(paramName).FirstOrDefault();
            }
            return null;
        }

        /// <summary>
        /// The bind type defaults to "Type". Materials are forced to "Instance", and "_mtrl" is
        /// appended without the EndsWith check that GetParameterInfo makes, so callers pass the
        /// bare name. The result is the raw stored value from GetParamValue rather than the display
        /// string, or empty when the parameter is missing or holds a null string.
        /// </summary>
        public virtual string GetParameterValue(Element element, string propertyName, string overrideBindType = null)
        {
            string name = propertyName;
            string bindType = overrideBindType ?? "Type";

            if (element is Material)
            {
                bindType = "Instance";
                name += "_mtrl";
            }

            Parameter parm = GetParameter(element, name, bindType);

            if (parm != null)
            {
                if (GetParamValue(parm) != null)
                {
                    return GetParamValue(parm);
                }
            }
            return string.Empty;
        }

        public string GetBIMCertificationParameterValue(Element element)
        {
            var paramName = "QUAVOVEXCertification";
            var rawParamValue = GetParameterValue(element, paramName);
            // "n/a" matches in any letter case, for example "N/A", and yields an empty string just
            // like a missing value.
            if (string.IsNullOrEmpty(rawParamValue) || rawParamValue.ToLower() == "n/a")
            {
                return string.Empty;
            }
            // Only the part after the last slash is kept, so "A/B/C" gives "C". A value without a
            // slash is returned whole.
            rawParamValue = rawParamValue.Split('/').Last();

            return rawParamValue;
        }
        /// <summary>
        /// Nothing happens when the parameter isn't found on the element or its type. Removing the
        /// definition's binding takes the parameter off every category it was bound to, not just
        /// this element. Exceptions are rethrown, unlike in SetParameter and ClearParameter.
        /// </summary>
        public virtual void RemoveParameter(Document doc, Element elem, ParameterInfo paramInfo, bool bHandleTransaction = true)
        {
            Parameter parameter = GetParameter(elem, paramInfo.Name, paramInfo.BindType);
            if (parameter != null)
            {
                Transaction transaction = null;
                if (bHandleTransaction)
                {
                    transaction = new Transaction(doc, "Remove a parameter: " + paramInfo.Name);
                    // Start runs before the try, so a failure to start propagates without a
                    // rollback attempt.
                    transaction.Start();
                }
                try
                {
                    Definition def = parameter.Definition;
                    doc.ParameterBindings.Remove(def);
                    if (bHandleTransaction)
                    {
                        transaction.Commit();
                    }
                }
                catch (System.Exception)
                {
                    if (bHandleTransaction)
                    {
                        transaction.RollBack();
                    }
                    throw;
                }
            }
        }

        public virtual double ConvertToUnit(double value, ForgeTypeId displayType)
        {
            // Converts from Revit's internal units to the unit given by displayType. For example,
            // a length of 1.0 internal feet becomes 304.8 when displayType is millimetres.
            return UnitUtils.ConvertFromInternalUnits(value, displayType);
        }

        public virtual object GetParameterType(string parameterType)
        {
            // Matching ignores case, so "YesNo" and "yesno" both return the Yes/No spec. Unknown
            // names return null.
            switch (parameterType.ToLower())
            {
                case "text":
                    return SpecTypeId.String.Text;
                case "multilinetext":
                    return SpecTypeId.String.MultilineText;
                case "url":
                    return SpecTypeId.String.Url;
                case "yesno":
                    return SpecTypeId.Boolean.YesNo;
                case "length":
                    return SpecTypeId.Length;
                case "weight":
                    return SpecTypeId.Weight;
                case "volume":
                    return SpecTypeId.Volume;
                case "time":
                    return SpecTypeId.Time;
                case "number":
                    return SpecTypeId.Number;
                case "mass":
                    return SpecTypeId.Mass;
                case "area":
                    return SpecTypeId.Area;
                case "custom":
                    return SpecTypeId.Custom;
                default:
                    return null;
            }
        }
        /// <summary>
        /// Relies on reading GUID throwing for a parameter that isn't shared. A null param also
        /// throws here, so it counts as not shared.
        /// </summary>
        private bool IsSharedParameter(Parameter param)
        {
            try
            {
                var guid = param.GUID;
            }
            catch (System.Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Removes and re-adds the parameter so it comes from the installed shared parameter file.
        /// Family instances are handled by editing and reloading their family, which is closed
        /// afterwards; other elements are rebound in the project. Returns false when the parameter
        /// can't be re-added, or on any exception.
        /// </summary>
        private bool FixParameter(Document doc, Element elem, ParameterInfo parameterInfo)
        {
            Transaction transaction = null;
            Document famdoc = null;
            try
            {
                if (elem is FamilyInstance)
                {
                    // EditFamily opens the instance's family as a separate document. The parameter
                    // is rebuilt there, and the result is loaded back into the project, which
                    // updates every instance of that family.
                    famdoc = doc.EditFamily(((FamilyInstance)elem).Symbol.Family);
                    transaction = new Transaction(famdoc);

                    transaction.Start("RemoveParam");

                    // The removal happens before the add in the same family transaction, so a
                    // failed add rolls back the removal as well.
                    _familyParameterService.RemoveParameter(famdoc, parameterInfo.Name);
                    if (_familyParameterService.AddParameter(famdoc, parameterInfo, _settings.InstalledSharedParameterFile).IsFailed)
                    {
                        transaction.RollBack();
                        return false;
                    }

                    transaction.Commit();

                    famdoc.LoadFamily(doc, new FamilyLoadOptions(null, null));
                }
                else
                {
                    transaction = new Transaction(doc);
                    transaction.Start("RemoveParam");
                    // Passing false makes RemoveParameter use this transaction, so the removal and
                    // the re-add below commit or roll back together.
                    RemoveParameter(doc, elem, parameterInfo, false);
                    // Errors from this AddParameter are not shown; if it fails the removal is rolled
                    // back.
                    if (!AddParameter(doc, elem, parameterInfo, false, true))
                    {
                        transaction.RollBack();
                        return false;
                    }
                    transaction.Commit();
                }

                return true;
            }
            catch (System.Exception)
            {
                // The transaction is null when EditFamily itself threw, hence the null checks.
                transaction?.RollBack();
                transaction?.Dispose();
                return false;
            }
            finally
            {
                // The family document is closed without saving on every path, including after a
                // successful load back into the project.
                famdoc?.Close(false);
            }
        }

        /// <summary>
        /// Returns raw stored values. Doubles are in internal units and formatted in the current
        /// culture, an ElementId gives its number, and a string parameter can yield null, which
        /// GetParameterValue turns into an empty string.
        /// </summary>
        private string GetParamValue(Parameter p)
        {
            switch (p.StorageType)
            {
                case StorageType.Double:
                    return p.AsDouble().ToString();
                case StorageType.ElementId:
                    return p.AsElementId().ToString();
                case StorageType.Integer:
                    return p.AsInteger().ToString();
                case StorageType.String:
                    return p.AsString();
                case StorageType.None:
                    return p.AsValueString();
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Project information exists only in project documents, so family documents return false.
        /// Each add and set call runs in its own transaction, and false is returned if any fails.
        /// </summary>
        public bool SetProjectInfo(Document doc, string projectId, string projectName)
        {
            if (doc.IsFamilyDocument)
            {
                return false;
            }

            ProjectInfo projInfo = doc.ProjectInformation;
            // addMaterialSuffix is false, so both names are used exactly as given even though the
            // bind type is "Instance".
            ParameterInfo accountId = GetParameterInfo("GarnonexSpec Project ID", projectId, "Instance", false);
            ParameterInfo accountName = GetParameterInfo("GarnonexSpec Project Name", projectName, "Instance", false);

            try
            {
                // The &= operator doesn't short-circuit, so all four calls run even after one
                // fails. Each call uses its own transaction, so earlier successes stay committed.
                // AddParameter on an already bound parameter widens and re-inserts the existing
                // binding.
                bool stored = AddParameter(doc, projInfo, accountId);
                stored &= AddParameter(doc, projInfo, accountName);

                stored &= SetParameter(doc, projInfo, accountId);
                stored &= SetParameter(doc, projInfo, accountName);
                if (!stored)
                {
                    return false;
                }
            }
            catch (System.Exception e)
            {
                _logger.LogError("Failed to set project info: " + e.ToString());
                return false;
            }
            return true;
        }
        public bool RemoveProjectInfo(Document doc)
        {
            if (doc.IsFamilyDocument)
            {
                return false;
            }

            ProjectInfo projInfo = doc.ProjectInformation;
            // The value passed here is irrelevant, because RemoveParameter uses only the name and
            // bind type.
            ParameterInfo accountId = GetParameterInfo("GarnonexSpec Project ID", "", "Instance", false);
            ParameterInfo accountName = GetParameterInfo("GarnonexSpec Project Name", "", "Instance", false);

            try
            {
                // A missing parameter is skipped silently. If the first removal throws, the second
                // is not attempted, and false is returned after logging.
                RemoveParameter(doc, projInfo, accountId);
                RemoveParameter(doc, projInfo, accountName);
            }
            catch (System.Exception e)
            {
                _logger.LogError("Failed to remove project info: " + e.ToString());
                return false;
            }
            return true;
        }
        #endregion
    }
}
