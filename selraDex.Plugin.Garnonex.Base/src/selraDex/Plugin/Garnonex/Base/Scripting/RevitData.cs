/*
 * Turns Revit elements into plain data for the web panel. Material data pairs each material of an
 * element with its current association ids, read through one reused AssociationState. Parameter
 * data splits an element's parameters by group: those in the Geometry and Structural Section
 * Geometry groups count as dimensions and the rest as ordinary data, with a separate view of the
 * names that begin with GarnonexSpec. RevitAccess follows the application's active document and
 * reads the project id and specification ids from that document's extensible storage on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using selraDex.Plugin.Garnonex.Base.Models;
using selraDex.Plugin.Garnonex.Base.Models.Association;
using Garnonex.Plugin.Base.Interfaces;
using Newtonsoft.Json;

namespace selraDex.Plugin.Garnonex.Base.Scripting
{
    /// <summary>
    /// When serialized with Newtonsoft.Json, only the id, the name and the three association ids
    /// are written; JsonIgnore keeps the properties map and the schedule name out.
    /// </summary>
    internal class SectionMaterial
    {
        public SectionMaterial(Dictionary<string, string> garnonexspec_properties_, string id_, string name_, string productTypeId, string specId, string scheduleId, string scheduleName)
        {
            garnonexspec_properties = garnonexspec_properties_;
            id = id_;
            name = name_;
            associated_product_type_id = productTypeId;
            associated_specification_id = specId;
            associated_schedule_id = scheduleId;
            associated_schedule_name = scheduleName;
        }

        [JsonIgnore]
        public Dictionary<string, string> garnonexspec_properties;
        public string id;
        public string name;
        public string associated_product_type_id;
        public string associated_specification_id;
        public string associated_schedule_id;
        [JsonIgnore]
        public string associated_schedule_name;
    }
        
    internal class RevitMaterialData
    {
        /// <summary>
        /// One AssociationState serves every material: GetCurrent loads the association of the
        /// given material, and the fields read right after it belong to that material. Reading them
        /// before that call, or after a later one, would mix up materials.
        /// </summary>
        public static List<SectionMaterial> getMaterialData(Autodesk.Revit.DB.Element elem, RevitAccess ra,
            IParametersService parametersService, IElementService elementService)
        {
            Autodesk.Revit.DB.Document doc = ra.Doc;

            List<SectionMaterial> matsOut = new List<SectionMaterial>();
            
            var associations = new AssociationState(ra, parametersService);
            
            foreach (Autodesk.Revit.DB.Material mat in elementService.GetMaterials(doc, elem))
            {
                associations.GetCurrent(mat);

                SectionMaterial mtl = new SectionMaterial(
                    associations.FillMapFromThis(true, false),
                    mat.Id.ToString(),
                    mat.Name,
                    associations.product_type_id,
                    associations.spec_id,
                    associations.schedule_id,
                    associations.schedule_title
                    );

                matsOut.Add(mtl);
            }

            return matsOut;
        }
        
        // Pass either a string or List<SectionMaterial>
        private static List<SectionMaterial> ConvertToList(object obj)
        {
            // If it's already the right type, return it
            if (obj is List<SectionMaterial> existingList)
                return existingList;
            
            // If it's a string, try to parse it
            if (obj is string jsonString)
            {
                // Parse string into List<SectionMaterial>
                try
                {
                    return JsonConvert.DeserializeObject<List<SectionMaterial>>(jsonString);
                }
                catch
                {
                    return null;
                }
            }
            return null;
        }
    }

    internal class RevitParameterData
    {
        /// <summary>
        /// Collects the values of the dimension-related parameters of an element
        /// </summary>           
        public static Dictionary<string,string> getDimensionData(Autodesk.Revit.DB.Element elem)
        {
            Dictionary<string, string> parameterMap = new Dictionary<string, string>();

            foreach (Autodesk.Revit.DB.Parameter curparam in elem.Parameters)
            {
                // Check if parameter is in a dimension-related group
                if (isDimensionParameter(curparam))
                {
                    string paramName = curparam.Definition.Name;
                    // AsValueString gives the formatted display value, or null for parameters that
                    // have none, and the null-conditional Trim passes that null through. Values
                    // that are only whitespace end up empty and are skipped below.
                    string thisValue = curparam.AsValueString()?.Trim();
                
                    // An element can expose several parameters with the same name; the first one
                    // in iteration order is kept and later ones are ignored.
                    if (!string.IsNullOrEmpty(thisValue) && 
                        !string.IsNullOrEmpty(paramName) && 
                        !parameterMap.ContainsKey(paramName))
                    {
                        parameterMap.Add(paramName, thisValue);
                    }
                }
            }

            return parameterMap;
        }
        
        /// <summary>
        /// Collects the values of the non-dimension parameters of an element
        /// </summary>

        public static Dictionary<string,string> getParameterData(Autodesk.Revit.DB.Element elem, bool includeGarnonexSpecParams = true)
        {
            Dictionary<string, string> parameterMap = new Dictionary<string, string>();

            foreach (Autodesk.Revit.DB.Parameter curparam in elem.Parameters)
            {
                // Exclude dimension parameters from the results
                if (!isDimensionParameter(curparam))
                {
                    string paramName = curparam.Definition.Name;
                    string thisValue = curparam.AsValueString()?.Trim();
                
                    if (!string.IsNullOrEmpty(paramName) && 
                        !string.IsNullOrEmpty(thisValue) && 
                        !parameterMap.ContainsKey(paramName))
                    {
                        // With the ContainsKey guard above, assigning by index behaves like Add,
                        // so the first value for a name wins.
                        parameterMap[paramName] = thisValue;
                    }
                }
            }


            // The GarnonexSpec filter runs after collection and compares case-sensitively, so a
            // name such as garnonexspecWidth is kept.
            if (!includeGarnonexSpecParams)
            {
                parameterMap = parameterMap.Where(kvp => !kvp.Key.StartsWith("GarnonexSpec")).ToDictionary(
                    kvp => kvp.Key, kvp => kvp.Value);
            }
            return parameterMap;
        }
        
        public static Dictionary<string,string> getGarnonexParameterData(Autodesk.Revit.DB.Element elem)
        {
            Dictionary<string, string> parameterMap = new Dictionary<string, string>();

            foreach (Autodesk.Revit.DB.Parameter curparam in elem.Parameters)
            {
                // Exclude dimension parameters from the results
                if (!isDimensionParameter(curparam))
                {
                    // Replace removes every "_mtrl" in the name, not only a trailing one, and it
                    // runs before the duplicate and prefix checks. So GarnonexSpecColor_mtrl and
                    // GarnonexSpecColor both map to GarnonexSpecColor, and whichever comes first
                    // in the element's parameters supplies the value.
                    var paramName = curparam.Definition.Name.Replace("_mtrl","");
                    string thisValue = curparam.AsValueString()?.Trim();
                
                    if (!string.IsNullOrEmpty(paramName) && 
                        !string.IsNullOrEmpty(thisValue) && 
                        !parameterMap.ContainsKey(paramName) && 
                        paramName.StartsWith("GarnonexSpec"))
                    {
                        parameterMap[paramName] = thisValue;
                    }
                }
            }
            
            return parameterMap;
        }
        
        /// <summary>
        /// Determines if a parameter is in one of the dimension-related parameter groups
        /// </summary>
        private static bool isDimensionParameter(Autodesk.Revit.DB.Parameter param)
        {
            // A parameter without a definition is treated as not a dimension.
            if (param.Definition == null)
                return false;
            
            var groupTypeId = param.Definition.GetGroupTypeId();
            return groupTypeId == Autodesk.Revit.DB.GroupTypeId.Geometry ||
                   groupTypeId == Autodesk.Revit.DB.GroupTypeId.StructuralSectionGeometry;
        }

        /// <summary>
        /// Equal counts, plus every key of list1 being found in list2 with the same value, prove
        /// equality because dictionary keys are unique. Values compare ordinally and
        /// case-sensitively: {A:"1"} and {A:"1 "} differ, while {A:"1",B:"2"} and {B:"2",A:"1"}
        /// match.
        /// </summary>
        public static bool AreParameterListsIdentical(Dictionary<string,string> list1, Dictionary<string,string> list2)
        {
            
            // Quick count check first
            if (list1.Count != list2.Count)
                return false;

            // Check each key-value pair in list1 exists and matches in list2
            return list1.All(kvp => 
                list2.TryGetValue(kvp.Key, out string value) && value == kvp.Value);
        }
    }

    /// <summary>
    /// Doc and UIDocument are looked up through the application on every access, so they follow the
    /// active document and are null when there is none. The project id and specification ids are
    /// read together. Once both are non-null they are kept, and later accesses do not read them
    /// again even if the active document changes. If either comes back null, the read is repeated
    /// on the next access.
    /// </summary>
    public class RevitAccess
    {
        private string _projectId;
        private HashSet<string> _specificationsIds;
        
        private Autodesk.Revit.UI.UIApplication _uiApp;
        public Autodesk.Revit.UI.UIDocument UIDocument { get { return _uiApp?.ActiveUIDocument; } }
        public Autodesk.Revit.DB.Document Doc { get { return UIDocument?.Document; } }
        
        public string ProjectId {
            get
        {
            ReadAssociation();
            return _projectId;
        } }

        public HashSet<string> SpecificationsIds
        {
            get
            {
                ReadAssociation();
                return _specificationsIds;
            }
        }
        
        private void ReadAssociation()
        {
            if (_projectId == null || _specificationsIds == null )
            {
                // global:: is required because, inside this namespace, the name Garnonex would
                // resolve to selraDex.Plugin.Garnonex first.
                var reader = new global::Garnonex.Plugin.Base.ExtensibleStorage.RevitDocument.RevitDocumentExtensibleStorage();
                reader.GetAssociation(Doc, out _projectId, out _specificationsIds);
            }
        }

        public RevitAccess(Autodesk.Revit.UI.UIApplication uiApp)
        {
            _uiApp = uiApp;
        }
    }
}
