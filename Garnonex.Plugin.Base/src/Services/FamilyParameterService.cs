/*
 * Edits the parameters of a Revit family document: it removes parameters by name, adds a parameter
 * from a given shared parameter file, and writes a text value into a parameter. AddParameter
 * switches the application's shared parameter file to the one it is given. It then looks up the
 * definition group and the external definition, and once the switch is made, its finally block
 * puts the user's previous file path back. SetParameter converts the text by the parameter's
 * storage type and throws when the document is not a family. The other failures come back as
 * Result values.
 */
using Garnonex.Plugin.Base.Application.Logging;
using Autodesk.Revit.DB;
using System;
using System.Globalization;
using System.Linq;
using Garnonex.Plugin.Base.Application.Settings;
using elteTec.Common.Result;
using Garnonex.Plugin.Base.Interfaces;

namespace Garnonex.Plugin.Base.Services
{
    public class FamilyParameterService : IFamilyParameterService
    {

        /// <summary>
        /// Receives errors for failed removals, missing groups or definitions, and calls made
        /// outside the family editor.
        /// </summary>
        private readonly ILogger _logger;
        /// <summary>
        /// Reads and switches the application's shared parameter file path. AddParameter treats a
        /// null definition file from it as "could not open".
        /// </summary>
        private readonly ISharedParameterFileService _sharedParameterService;

        private readonly PluginSettings _settings;

        public FamilyParameterService(ILogger logger, ISharedParameterFileService sharedParameterService, PluginSettings pluginSettings)              
        {
            _logger = logger;
            _sharedParameterService = sharedParameterService;
            _settings = pluginSettings;
        }

        /// <summary>
        /// Removes every family parameter whose definition name equals name exactly, compared
        /// case-sensitively. A name that matches nothing still returns success. Any exception from
        /// the family manager is logged and returned as an operation failure instead of
        /// propagating.
        /// </summary>
        public Result RemoveParameter(Document editingDoc, string name)
        {
            try
            {
                FamilyManager famManager = editingDoc.FamilyManager;
                foreach (FamilyParameter p in famManager.Parameters.Cast<FamilyParameter>().Where(fp => fp.Definition.Name == name))
                {
                    famManager.RemoveParameter(p);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError($"{nameof(FamilyParameterService)} - Failed to remove parameter - {ex}");
                return Result.OperationFailure(nameof(RemoveParameter), ex);
            }
            return Result.Success();
        }

        public Result AddParameter(Document doc, ParameterInfo parameterInfo, string parameterFile)
        {

            // Names the group inside the shared parameter file that holds the wanted definition.
            var propertySet = parameterInfo.PropertySet;

            // Saved before the switch so the finally block can restore the user's own shared
            // parameter file afterwards.
            var originalSharedFile = _sharedParameterService.GetDefinitionFilepath(doc.Application);
            
            // Points the application at parameterFile. A null result means the file could not be
            // opened as a definition file.
            var definitionFile = _sharedParameterService.SetDefinitionFilepath(doc.Application, parameterFile);

            try
            {
                // If the file could not be opened as a definition file, nothing is added and the
                // method reports a failure.
                if (definitionFile != null)
                {
                    // A group that is missing from the file yields null, which the next check
                    // turns into a failure.
                    var definitionGroup = definitionFile.Groups[propertySet];

                    if (definitionGroup == null)
                    {
                        _logger.LogError("Could not find defintion group " + propertySet);
                        return Result.OperationFailure("Could not find definition group", null);
                    }

                    // A definition that exists but is not an ExternalDefinition also becomes null
                    // here and is reported the same way as a missing one.
                    var externalDefinition = definitionGroup.Definitions[parameterInfo.Name] as ExternalDefinition;

                    if (externalDefinition == null)
                    {
                        _logger.LogError("Failed to get external definition for " + parameterInfo.Name);
                        return Result.OperationFailure($"Could not find external definition for {parameterInfo.Name}", null);
                    }

                    // Only the exact text "Instance" creates an instance parameter. Any other
                    // value, such as "instance" or "Type", binds the parameter as a type
                    // parameter.
                    bool isInstance = parameterInfo.BindType == "Instance";

                    var existingParam = doc.FamilyManager.get_Parameter(parameterInfo.Name);
                    // A parameter with this name already counts as success without checking its
                    // definition, so a repeated call adds nothing.
                    if (existingParam != null)
                    {
                        return Result.Success();
                    }
                    FamilyParameter fp = doc.FamilyManager.AddParameter(externalDefinition, parameterInfo.BuiltInParameterGroup, isInstance);
                    if (fp == null)
                    {
                        return Result.OperationFailure("Failed to add parameter", null);
                    }
                   
                }
                else
                {
                    return Result.OperationFailure("Could not open shared parameter file", null);
                }
            }
            finally
            {
                //revert the sharedparameter file to be customer original file.
                _sharedParameterService.SetDefinitionFilepath(doc.Application, originalSharedFile);
            }
            // Reached only after the new parameter was added and the original file path was
            // restored.
            return Result.Success();

        }

        /// <summary>
        /// Finds the family parameter named paramInfo.Name and writes paramInfo.Value into it after
        /// converting the text to the parameter's storage type. Outside a family document the
        /// method logs and throws instead of returning a failure Result.
        /// </summary>
        public virtual Result SetParameter(Document doc, ParameterInfo paramInfo)
        {
            if (doc.IsFamilyDocument)
            {
                FamilyParameter p = doc.FamilyManager.get_Parameter(paramInfo.Name);
                switch (p.StorageType)
                {
                    case StorageType.Double:
                        double dValue = 0;
                        // Text that is not a number, for example "abc", is rejected. Parsing uses
                        // the invariant number format, so "2.5" reads the same in every culture.
                        if (!double.TryParse(paramInfo.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out dValue))
                        {
                            return Result.OperationFailure($"{paramInfo.Value} is not a number", null);
                        }
                        doc.FamilyManager.Set(p, dValue);
                        break;
                    case StorageType.ElementId:
                        // The text is read as a 64-bit id value, so "12345" becomes element id
                        // 12345. Unlike the numeric cases, no TryParse check comes first.
                        doc.FamilyManager.Set(p, new ElementId(Convert.ToInt64(paramInfo.Value)));
                        break;
                    case StorageType.Integer:
                        int iValue = 0;
                        // "42" parses to 42, while "4.2" and "1e3" fail, because
                        // NumberStyles.Integer allows only a sign and surrounding whitespace.
                        if (!int.TryParse(paramInfo.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out iValue))
                        {
                            return Result.OperationFailure($"{paramInfo.Value} is not a whole number", null);
                        }
                        doc.FamilyManager.Set(p, iValue);
                        break;
                    case StorageType.String:
                        doc.FamilyManager.Set(p, paramInfo.Value);
                        break;
                    // Parameters with no storage type are left unchanged and the method still
                    // reports success.
                    case StorageType.None:
                    default:
                        break;
                }

                return Result.Success();
            }

            _logger.LogError($"Invalid call to 'SetParameter'");
            throw new Exception("This method can only be called from the family editor");
        }
    }
}
