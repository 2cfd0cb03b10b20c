/*
 * Defines the payloads exchanged as JSON between this C# side and a React UI, along with the data
 * shapes for spec sections, product types, schedules and scanned Revit elements and materials that
 * those payloads carry. Payload classes derive from the abstract IPayload and are named after its
 * EventName members: Out_ names go to React and In_ names come back from it. Under Newtonsoft's
 * default naming, the snake_case fields and properties become JSON keys, and members marked
 * JsonIgnore stay in memory only. Section and ProductType turn their data into a
 * parameter-name-to-value map, and the Schedule helpers sort ids and titles so that backend row
 * order does not change the resulting strings.
 */
using Newtonsoft.Json;
using selraDex.Plugin.Garnonex.Base.Scripting;

namespace Garnonex.Plugin.Garnonex.Base.Scripting
{
    using Autodesk.Revit.DB;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// An EqualityComparer that lets a HashSet deduplicate Material elements.
    /// Two materials are equal when their element ids have the same value.
    /// </summary>
    internal class MaterialComparer : IEqualityComparer<Material>
    {
        /// <summary>
        /// Two materials are equal only by element id value, so different Material instances that
        /// wrap the same element count as duplicates in a HashSet built with this comparer.
        /// </summary>
        public bool Equals(Material x, Material y)
        {
            // When either argument is null the result is false, even when both are null, so a null
            // never matches anything, including another null.
            if (x == null || y == null)
            {
                return false;
            }

            return x.Id.Value == y.Id.Value;
        }

        /// <summary>
        /// The hash comes from the same Id.Value that Equals compares, so materials that are equal
        /// always hash alike, as HashSet requires.
        /// </summary>
        public int GetHashCode(Material obj)
        {
            return obj.Id.Value.GetHashCode();
        }
    }

    /// <summary>
    /// Interface for sending and receiving data with the React UI.
    /// </summary>
    public abstract class IPayload
    {
        /// <summary>
        /// Event names for communicating between C# and React.
        /// </summary>
        public enum EventName
        {
            // Outbound messages from C# to React.
            Out_LoginUserSuccess,
            Out_LogoutUserSuccess,
            Out_SetProjectId,
            Out_GetSelectedModel,
            Out_AssociateSpecifications,
            Out_RemoveAssociationSpecifications,
            Out_GetSpecificationsSectionsModel,
            Out_AssociateSections,
            Out_RemoveAssociationSections,
            Out_GetSpecificationsProductTypeModel,
            Out_AssociateProductType,
            Out_RemoveAssociationProductType,
            Out_GetModel,
            Out_ViewModelItem,
            Out_ViewWarningItem,
            Out_UnlinkWarningItem,
            Out_UpdateWarningItem,
            Out_ViewErrorItem,
            Out_UnlinkErrorItem,
            Out_ViewSyncItem,
            Out_RemoveItemBySharedParameters,
            Out_CheckPluginsVersion,
            Out_DownloadLatestPluginsVersion,
            Out_Fake_SetCurrentSelectedElement,
            Out_RemoveAssociationDetail,

            // Inbound messages from React to C#.
            In_LoginUserSuccessInfo,
            In_LogoutUserSuccessInfo,
            In_GetSelectedModel,
            In_SuccessSetProjectId,
            In_SuccessAssociateSpecifications,
            In_ErrorAssociateSpecifications,
            In_SuccessRemoveAssociationSpecifications,
            In_ErrorRemoveAssociationSpecifications,
            In_GetSectionsModel,
            In_ElementNotSelected,
            In_SuccessAssociateSections,
            In_ErrorAssociateSections,
            In_SuccessRemoveAssociationSections,
            In_ErrorRemoveAssociationSections,
            In_GetProductTypeModel,
            In_SuccessAssociateProductType,
            In_ErrorAssociateProductType,
            In_SuccessRemoveAssociationProductType,
            In_ErrorRemoveAssociationProductType,
            In_GetModel,
            In_ViewingModelItem,
            In_ViewingWarningItem,
            In_UnlinkWarningItem,
            In_UpdateWarningItem,
            In_ViewingErrorItem,
            In_UnlinkErrorItem,
            In_ViewingItem,
            In_SuccessRemoveItemBySharedParameters,
            In_CheckPluginsVersion,
            In_SetCurrentSelectedElement,
            In_SuccessRemoveAssociationDetail,
            In_GeneralError,
        }

        /// <summary>
        /// Returns the prefix for payload class names.
        /// </summary>
        /// <param name="outbound">True if the message is going to the React interface, False if it is coming from it.</param>
        /// <returns>The string prefix for payload class names.</returns>
        public static string PayloadClassNamePrefix(bool outbound)
        {
            // The two prefixes match the start of every EventName member and payload class name,
            // so "Out_" followed by "SetProjectId" spells both the enum member and the class
            // Out_SetProjectId.
            return outbound ? "Out_" : "In_";
        }
    }

    /// <summary>
    /// Empty payloads like this one carry no data; their type and event name alone convey the
    /// message.
    /// </summary>
    internal class Out_LoginUserSuccess : IPayload
    {
    }

    internal class Out_LogoutUserSuccess : IPayload
    {
    }

    internal class Out_SetProjectId : IPayload
    {
        /// <summary>
        /// Under default Newtonsoft naming the property name is the JSON key, so renaming it
        /// changes the message that React receives.
        /// </summary>
        public string project_id { get; set; }
    }

    internal class Out_GetSelectedModel : IPayload
    {
        public string project_id { get; set; }
    }

    /// <summary>
    /// The guid goes out with the specification and project ids, and
    /// In_SuccessAssociateSpecifications returns project_id, specification_id and guid with its
    /// message.
    /// </summary>
    internal class Out_AssociateSpecifications : IPayload
    {
        public string specification_id { get; set; }
        public string project_id { get; set; }
        public string project_name { get; set; }
        public string guid { get; set; }
    }

    internal class Out_RemoveAssociationSpecifications : IPayload
    {
        public string specification_id { get; set; }
        public string project_id { get; set; }
        public string guid { get; set; }
    }

    /// <summary>
    /// Public fields here and public properties elsewhere both serialize under Newtonsoft by
    /// default, so the difference between them does not change the JSON.
    /// </summary>
    internal class Out_GetSpecificationsSectionsModel : IPayload
    {
        public string section_id;
        public string project_id;
        public string specification_id;
    }

    /// <summary>
    /// Out_RemoveAssociationSections has exactly this field set, so the association and its removal
    /// are described by the same keys.
    /// </summary>
    internal class Out_AssociateSections : IPayload
    {
        public string section_id;
        public string section_code;
        public string section_title;
        public string project_id;
        public string project_name;
        public string specification_id;
        public string model_id;
        public string schedule_name;
        public string schedule_id;
        public string material_id;
    }

    internal class Out_RemoveAssociationSections : IPayload
    {
        public string section_id;
        public string section_code;
        public string section_title;
        public string project_id;
        public string project_name;
        public string specification_id;
        public string model_id;
        public string schedule_name;
        public string schedule_id;
        public string material_id;
    }

    internal class Out_GetSpecificationsProductTypeModel : IPayload
    {
        public string product_type_id;
        public string project_id;
        public string specification_id;
    }

    /// <summary>
    /// Out_AssociateProductType is used to send detailed information about an
    /// association to assign a product type to a revit document element or material.
    /// 
    /// The association type will accurately indicate the thing being
    /// associated with the product type.
    /// </summary>
    internal class Out_AssociateProductType : IPayload
    {
        /// <summary>
        /// Names what a product type is being associated with; the value is derived from the
        /// association_type string rather than read from JSON.
        /// </summary>
        public enum AssocType
        {
            AssocElement,
            AssocMaterial
        };

        public string product_type_id;
        public string product_code_id;
        public string product_type;
        public string product_code;
        public string model_id;
        public string section_id;
        public string section_code;
        public string section_title;
        public string project_id;
        public string project_name;
        public string material_id;
        public string specification_id;
        public string schedule_name;
        public string schedule_id;
        /// <summary>
        /// associationType is computed on every read and kept out of JSON. "material" maps to
        /// AssocMaterial; "element", null and any other text, including "Material" with a capital
        /// M, map to AssocElement.
        /// </summary>
        [JsonIgnore]
        public AssocType associationType =>
            association_type switch
            {
                "material" => AssocType.AssocMaterial,
                "element" => AssocType.AssocElement,
                _ => AssocType.AssocElement,
            };

        /// <summary>
        /// Raw string from the JSON, matched case-sensitively by associationType.
        /// </summary>
        public string association_type;
    }

    /// <summary>
    /// Same fields as Out_AssociateProductType except association_type, so a removal carries no
    /// element-or-material distinction.
    /// </summary>
    internal class Out_RemoveAssociationProductType : IPayload
    {
        public string product_type_id;
        public string product_code_id;
        public string product_type;
        public string product_code;
        public string section_id;
        public string section_code;
        public string section_title;
        public string project_id;
        public string project_name;
        public string specification_id;
        public string model_id;
        public string schedule_name;
        public string schedule_id;
        public string material_id;
    }

    /// <summary>
    /// This class and the view, unlink and update classes for warnings and errors that follow all
    /// share the same model_id, model_name and project_id fields.
    /// </summary>
    internal class Out_ViewModelItem : IPayload
    {
        public string model_id;
        public string model_name;
        public string project_id;
    }

    internal class Out_ViewWarningItem : IPayload
    {
        public string model_id;
        public string model_name;
        public string project_id;
    }

    internal class Out_ViewErrorItem : IPayload
    {
        public string model_id;
        public string model_name;
        public string project_id;
    }

    internal class Out_UnlinkWarningItem : IPayload
    {
        public string model_id;
        public string model_name;
        public string project_id;
    }

    internal class Out_UpdateWarningItem : IPayload
    {
        public string model_id;
        public string model_name;
        public string project_id;
    }

    internal class Out_UnlinkErrorItem : IPayload
    {
        public string model_id;
        public string model_name;
        public string project_id;
    }

    internal class Out_DownloadLatestPluginsVersion : IPayload
    {
    }

    /// <summary>
    /// Unlike the item classes above, the sync payload has no model_name.
    /// </summary>
    internal class Out_ViewSyncItem : IPayload
    {
        public string model_id;
        public string project_id;
    }

    internal class Out_RemoveItemBySharedParameters : IPayload
    {
        /// <summary>
        /// These PascalCase names are JSON keys as written. The section, product type and schedule
        /// ids also appear as keys in the current_garnonexspec maps built below, but the
        /// specification id does not.
        /// </summary>
        public string GarnonexSpecSpecificationID;
        public string GarnonexSpecSectionID;
        public string GarnonexSpecProductTypeID;
        public string GarnonexSpecScheduleID;
    }

    internal class Out_CheckPluginsVersion : IPayload
    {
        /// <summary>
        /// camelCase here gives camelCase JSON keys, unlike the snake_case used by most payloads.
        /// </summary>
        public string latestVersion;
        public bool isUpdateRequired;
    }

    internal class Out_Fake_SetCurrentSelectedElement : IPayload
    {
        public string model_id;
    }

    internal class Out_RemoveAssociationDetail : IPayload
    {
        /// <summary>
        /// Both lists stay null unless assigned, and a null list serializes as JSON null rather
        /// than [].
        /// </summary>
        public List<string> elements;
        public List<string> materials;
    }

    internal class In_LoginUserSuccessInfo : IPayload
    {
        public string message;
    }

    internal class In_GetSelectedModel : IPayload
    {
        public string guid;
        public string filename;
    }

    internal class In_LogoutUserSuccessInfo : IPayload
    {
        public string message;
    }

    internal class In_SuccessSetProjectId : IPayload
    {
        /// <summary>
        /// The message is preset, so a new instance already carries this text without any
        /// assignment.
        /// </summary>
        public string message = "Set Project ID success";
    }

    internal class In_SuccessAssociateSpecifications : IPayload
    {
        public string project_id;
        public string specification_id;
        public string message { get; set; }
        public string guid { get; set; }
    }

    internal class In_ErrorAssociateSpecifications : IPayload
    {
        public string message { get; set; }
    }

    internal class In_SuccessRemoveAssociationSpecifications : IPayload
    {
        public string project_id;
        public string specification_id;
        public string message { get; set; }
        public string guid { get; set; }
    }

    internal class In_ErrorRemoveAssociationSpecifications : IPayload
    {
        public string message;
    }

    internal class In_GetSectionsModel : IPayload
    {
        public string model_id;
        public string model_name;
        /// <summary>
        /// The collections start empty, so unfilled values serialize as [] and {} instead of null.
        /// </summary>
        public List<SectionMaterial> materials = new List<SectionMaterial>();
        public Dictionary<string, string> dimensions = new Dictionary<string, string>();
        public Dictionary<string, string> properties = new Dictionary<string, string>();
    }

    internal class In_ElementNotSelected : IPayload
    {
        public string message;
    }

    internal class In_SuccessAssociateSections : IPayload
    {
        public string message;
        public string model_id;
        public string model_name;
        public string section_id;
        public string material_id;
        public string schedule_id;
        /// <summary>
        /// prev_type and prev_id are returned with a successful association next to the new ids;
        /// In_SuccessAssociateProductType has the same pair.
        /// </summary>
        public string prev_type;
        public string prev_id;
    }

    internal class In_ErrorAssociateSections : IPayload
    {
        public string message;
    }

    internal class In_SuccessRemoveAssociationSections : IPayload
    {
        public string message;
        public string model_id;
        public string model_name;
        public string section_id;
        public string material_id;
        public string schedule_id;
    }

    internal class In_ErrorRemoveAssociationSections : IPayload
    {
        public string message;
    }

    internal class In_GetProductTypeModel : IPayload
    {
        public string model_id;
        public string model_name;
        /// <summary>
        /// Same shape as In_GetSectionsModel, including the empty starting collections.
        /// </summary>
        public List<SectionMaterial> materials = new List<SectionMaterial>();
        public Dictionary<string, string> dimensions = new Dictionary<string, string>();
        public Dictionary<string, string> properties = new Dictionary<string, string>();
    }

    internal class In_SuccessAssociateProductType : IPayload
    {
        public string product_type_id;
        public string message;
        public string model_id;
        public string model_name;
        public string material_id;
        public string schedule_id;
        public string section_id;
        public string prev_type;
        public string prev_id;
    }

    internal class In_ErrorAssociateProductType : IPayload
    {
        public string message;
    }

    internal class In_SuccessRemoveAssociationProductType : IPayload
    {
        public string product_type_id;
        public string message;
        public string model_id;
        public string model_name;
        public string section_id;
        public string material_id;
        public string schedule_id;
    }

    internal class In_ErrorRemoveAssociationProductType : IPayload
    {
        public string message;
    }

    internal class In_ViewingModelItem : IPayload
    {
        public string message;
    }

    internal class In_ViewingWarningItem : IPayload
    {
        public string message;
    }

    internal class In_UnlinkWarningItem : IPayload
    {
        public string message;
    }

    internal class In_UpdateWarningItem : IPayload
    {
        public string message;
    }

    internal class In_ViewingErrorItem : IPayload
    {
        public string message;
    }

    internal class In_UnlinkErrorItem : IPayload
    {
        public string message;
    }

    internal class In_ViewingItem : IPayload
    {
        public string message;
    }

    internal class In_SuccessRemoveItemBySharedParameters : IPayload
    {
        public string message;
    }

    internal class In_CheckPluginsVersion : IPayload
    {
        public bool isUpdateRequired;
        public string pluginVersion;
    }

    internal class In_SetCurrentSelectedElement : IPayload
    {
        public string project_id;
        public string model_id;
        public string model_name;
        /// <summary>
        /// The target-typed new() starts properties as an empty dictionary, as in the other model
        /// payloads.
        /// </summary>
        public Dictionary<string, string> properties = new();
    }

    internal class In_SuccessRemoveAssociationDetail : IPayload
    {
        public string message;
    }

    internal class In_GeneralError: IPayload
    {
        public string message;
    }

    /// <summary>
    /// Carries a specification's sections and product types; their JsonIgnore members are left out
    /// when it is serialized.
    /// </summary>
    internal class Out_GetModel : IPayload
    {
        public string project_id { get; set; }
        public string specification_id { get; set; }
        public List<Section> sections { get; set; }
        public List<ProductType> product_types { get; set; }
    }

    /// <summary>
    /// Documents part of an GarnonexSpec Section or Product Type.
    /// </summary>
    internal class Schedule
    {
        /// <summary>
        /// id and title start as empty strings, but JSON can still set them to null.
        /// </summary>
        public string id = "";
        public string title = "";

        /// <summary>
        /// Ignores the dictionary keys and sorts the values' ids as strings before joining them
        /// with commas. For example, ids "9" and "10" give "10,9", because '1' sorts before '9'. A
        /// null dictionary gives "", and so does an empty one.
        /// </summary>
        public static string SortedIds(Dictionary<string, Schedule> schedules)
        {
            if (schedules is not null)
            {
                var ids = schedules.Select(x => x.Value.id).ToList();
                ids.Sort();
                
                return string.Join(",", ids);
            }

            return "";
        }

        /// <summary>
        /// Works like SortedIds on titles. A null title sorts first and is joined as an empty
        /// string, so titles null and "B" give ",B".
        /// </summary>
        public static string SortedTitles(Dictionary<string, Schedule> schedules)
        {
            if (schedules is not null)
            {
                var titles = schedules.Select(x => x.Value.title).ToList();
                titles.Sort();
                
                return string.Join(",", titles);
            }

            return "";
        }

        /// <summary>
        /// SortedIdsOrTitles ensures that values are sorted before the check.
        /// Sort can swap rows in the backend.
        /// </summary>
        public static string SortedIdsOrTitles(string ids)
        {
            // Brings a stored comma list into the same sorted form that SortedIds and SortedTitles
            // produce, so the two strings can be compared directly. "7,3,5" becomes "3,5,7"; null
            // and "" both give "".
            if (ids is not null)
            {
                // Trim only removes whitespace at the two ends; spaces after commas stay in the
                // items and take part in the sort.
                var items = ids.Trim().Split(',').ToList();
                items.Sort();

                return string.Join(",", items);
            }

            return "";
        }
    }

    /// <summary>
    /// A Section of an GarnonexSpec.
    /// </summary>
    internal class Section
    {
        /// <summary>
        /// Section fields serialize under their own names; schedules maps keys to Schedule objects
        /// whose ids and titles feed FillCurrentGarnonexSpec.
        /// </summary>
        public string id;
        public string name;
        public string code;
        public List<string> associated_revit_guids;
        public List<AssociatedModel> associated_models;
        public Dictionary<string, Schedule> schedules;

        /// <summary>
        /// Null until FillCurrentGarnonexSpec runs; it is never sent in or read from JSON.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, string> current_garnonexspec;

        public void FillCurrentGarnonexSpec()
        {
            // Each call builds a fresh dictionary, so calling it again replaces the earlier map
            // and Add cannot hit a duplicate key. All five keys are always present, and id, name
            // or code may be stored as null. With null schedules, both schedule values are "".
            current_garnonexspec = new Dictionary<string, string>();
            current_garnonexspec.Add("GarnonexSpecSectionID", id);
            current_garnonexspec.Add("GarnonexSpecSectionTitle", name);
            current_garnonexspec.Add("GarnonexSpecSectionCode", code);
            current_garnonexspec.Add("GarnonexSpecScheduleName", Schedule.SortedTitles(schedules));
            current_garnonexspec.Add("GarnonexSpecScheduleID", Schedule.SortedIds(schedules));
        }

        /// <summary>
        /// Excluded from JSON, so its value exists only in memory and is never filled by
        /// deserialization.
        /// </summary>
        [JsonIgnore] public string association_type { get; set; }
    }

    /// <summary>
    /// A Product Type of an GarnonexSpec.
    /// </summary>
    internal class ProductType
    {
        /// <summary>
        /// product_type_id and id are separate values; FillCurrentGarnonexSpec writes them under
        /// different keys.
        /// </summary>
        public string product_type_id;
        public string id;
        public string product_type_title;
        public string abbreviation;
        public string code;
        public string number;
        public List<string> associated_revit_guids;
        public List<AssociatedModel> associated_models;
        public Dictionary<string, Schedule> schedules;

        [JsonIgnore]
        public Dictionary<string, string> current_garnonexspec;

        public void FillCurrentGarnonexSpec()
        {
            // Unlike Section, each key is added only when its value is not null or whitespace, and
            // the value is stored trimmed. For example, abbreviation "  AB " is stored as "AB",
            // while number "   " leaves GarnonexSpecSectionCode out entirely.
            current_garnonexspec = new Dictionary<string, string>();
            
            if (!string.IsNullOrWhiteSpace(product_type_id))
                current_garnonexspec.Add("GarnonexSpecProductTypeID", product_type_id.Trim());
                
            if (!string.IsNullOrWhiteSpace(id))
                current_garnonexspec.Add("GarnonexSpecProductCodeID", id.Trim());
                
            if (!string.IsNullOrWhiteSpace(product_type_title))
                current_garnonexspec.Add("GarnonexSpecProductType", product_type_title.Trim());
                
            if (!string.IsNullOrWhiteSpace(abbreviation))
                current_garnonexspec.Add("GarnonexSpecProductCode", abbreviation.Trim());
                
            // The same trimmed id is written under both GarnonexSpecProductCodeID and
            // GarnonexSpecSectionID.
            if (!string.IsNullOrWhiteSpace(id))
                current_garnonexspec.Add("GarnonexSpecSectionID", id.Trim());
                
            // The product type's code is stored under the section title key, and its number under
            // the section code key.
            if (!string.IsNullOrWhiteSpace(code))
                current_garnonexspec.Add("GarnonexSpecSectionTitle", code.Trim());
                
            if (!string.IsNullOrWhiteSpace(number))
                current_garnonexspec.Add("GarnonexSpecSectionCode", number.Trim());

            // The schedule keys are written only when there is at least one schedule; Section
            // writes them in every case.
            if (schedules != null && schedules.Count > 0)
            {
                current_garnonexspec.Add("GarnonexSpecScheduleName", Schedule.SortedTitles(schedules));
                current_garnonexspec.Add("GarnonexSpecScheduleID", Schedule.SortedIds(schedules));
            }
        }

        [JsonIgnore] public string association_type { get; set; }
    }

    /// <summary>
    /// guid groups the models tied to it; section and product_type are in-memory references left
    /// out of JSON.
    /// </summary>
    internal class AssociatedModel
    {
        public string guid { get; set; }
        public List<Model_Out> models { get; set; }
        [JsonIgnore] public Section section;
        [JsonIgnore] public ProductType product_type;
    }

    /// <summary>
    /// properties_garnonexspec travels with the model, while the section and product_type
    /// references stay out of the JSON.
    /// </summary>
    internal class Model_Out
    {
        public string model_id { get; set; }
        public string model_name { get; set; }
        public string association_type { get; set; }
        public List<SectionMaterial> materials { get; set; }
        public Dictionary<string, string> dimensions { get; set; }
        public Dictionary<string, string> properties { get; set; }
        public List<string> schedule_ids { get; set; }
        public Dictionary<string, string> properties_garnonexspec { get; set; }
        [JsonIgnore] public Section section;
        [JsonIgnore] public ProductType product_type;
    }

    /// <summary>
    /// Inbound model scan split into Revit elements and Revit materials, each holding associated
    /// and unassociated lists plus issues.
    /// </summary>
    internal class In_GetModel : IPayload
    {
        public ModelElements elements;
        public ModelMaterials materials;
    }

    /// <summary>
    /// Data structure representing a series of associated and unassociated
    /// elements in a Revit document and a list of ModelIssues found in it.
    /// </summary>
    internal class ModelElements
    {
        /// <summary>
        /// Unlike In_GetSectionsModel, these lists have no initializer and stay null if the JSON
        /// omits them.
        /// </summary>
        public List<FamilyData> associated { get; set; }
        public List<FamilyData> unassociated { get; set; }
        public List<ModelIssue> issues { get; set; }
    }

    /// <summary>
    /// Data structure representing a series of associated and unassociated
    /// Material elements in a Revit document and a list of ModelIssues found
    /// in it.
    /// </summary>
    internal class ModelMaterials
    {
        public List<MaterialData> associated { get; set; }
        public List<MaterialData> unassociated { get; set; }
        public List<ModelIssue> issues { get; set; }
    }

    /// <summary>
    /// Data structure holding information about a scanned revit Material element.
    /// </summary>
    internal class MaterialData
    {
        /// <summary>
        /// garnonexspec_params holds the spec parameter values read from the material, and elements
        /// lists the elements that use it.
        /// </summary>
        public string model_id { get; set; }
        public string model_name { get; set; }
        public Dictionary<string, string> garnonexspec_params { get; set; }
        public List<MaterialElement> elements { get; set; }
    }

    /// <summary>
    /// Data structure holding identifying fields of a scanned revit Element.
    /// </summary>
    internal class MaterialElement
    {
        public string model_id { get; set; }
        public string model_name { get; set; }
    }

    /// <summary>
    /// Data structure holding information about an issue found in a Revit document.
    /// </summary>
    internal class ModelIssue
    {
        public string model_id { get; set; }
        public string model_name { get; set; }
        public string reason { get; set; }
        /// <summary>
        /// type is a plain integer; no enum in this code gives meaning to its values.
        /// </summary>
        public int type { get; set; }
        public Dictionary<string, string> garnonexspec_params { get; set; }
        public Dictionary<string, string> properties { get; set; }
    }

    /// <summary>
    /// Contains all the types that associate with the same family in Revit.
    /// </summary>
    internal class FamilyData
    {
        /// <summary>
        /// family names the Revit family, and types holds one Model_In for each type in it.
        /// </summary>
        public string family { get; set; }
        public List<Model_In> types { get; set; }
    }

    /// <summary>
    /// Data structure holding information about a scanned revit Element.
    /// </summary>
    internal class Model_In
    {
        public string model_id { get; set; }
        public string model_name { get; set; }
        /// <summary>
        /// associated_id and associated_type hold the id and kind of what the element is associated
        /// with, as sent by the scan.
        /// </summary>
        public string associated_id { get; set; }
        public string associated_type { get; set; }
        public Dictionary<string, string> garnonexspec_params { get; set; }
        public List<SectionMaterial> materials { get; set; }
        public Dictionary<string, string> dimensions { get; set; }
        public Dictionary<string, string> properties { get; set; }
    }
}
