/*
 * Holds one Garnonex Spec association as eleven string fields and moves it to and from Revit
 * element parameters through IParametersService. FillMapFromThis builds a map keyed by
 * "GarnonexSpec..." parameter names, and the service reads, writes or clears those parameters.
 * FillThisFromMap then reloads the fields from the map, so the object reflects what the service
 * left there. Set and Clear apply one state to many element ids. The GetPrevious variants and
 * GetCurrent work on a single element and then reload this object. ClearAllElements and
 * ClearAllMaterials find elements carrying any current value and blank them.
 */
using Garnonex.Plugin.Base.Interfaces;
using selraDex.Plugin.Garnonex.Base.Models.Association;
using Autodesk.Revit.DB;

namespace selraDex.Plugin.Garnonex.Base.Scripting
{
    public class AssociationState
    {
        private RevitAccess _ra;
        private IParametersService _parametersService;

        /// <summary>
        /// Callers can set these public fields directly, including to null, which TrimAll and
        /// FillMapFromThis tolerate.
        /// </summary>
        public string project_id = "";
        public string spec_id = "";
        public string section_id = "";
        public string section_title = "";
        public string section_code = "";

        /// <summary>
        /// Schedule values sit in private fields behind the schedule_id and schedule_title
        /// properties, which pass values through unchanged.
        /// </summary>
        private string schedule_id_impl = "";
        private string schedule_title_impl = "";

        public string product_type = "";
        public string product_code = "";
        public string product_type_id = "";
        public string product_code_id = "";

        /// <summary>
        /// Only project_id is taken from RevitAccess here; every other field starts empty.
        /// </summary>
        public AssociationState(RevitAccess ra, IParametersService ps)
        {
            this._parametersService = ps;
            this._ra = ra;
            this.project_id = ra.ProjectId;
        }
        /// <summary>
        /// Writes the non-empty fields, project id included, to each listed element; blank fields
        /// are left out of the map, so they are never handed to the service.
        /// </summary>
        public void Set(IList<ElementId> ids)
        {
            if (ids == null || ids.Count == 0)
                return;

            // Fill map, but not empty
            var param2Value = FillMapFromThis(true, false);

            foreach (var id in ids)
            {
                var elem = _ra.Doc.GetElement(id);
                if (elem != null)
                {
                    // Each element gets its own copy of the map, so anything the service changes
                    // during one call does not carry into the next.
                    var par2Val = new Dictionary<string, string>(param2Value);
                    this._parametersService.SetParametersValues(_ra.Doc, elem, par2Val);
                }
            }
        }
        /// <summary>
        /// Blanks this object first, so the map sent to ClearParametersValues holds every key,
        /// project id included, with an empty value. Whatever the service leaves in the map is then
        /// read back into the fields.
        /// </summary>
        public void ClearAndGetPrevious(Element elem)
        {
            this.ClearAll();

            var param2Value = this.FillMapFromThis(true, true);
            this._parametersService.ClearParametersValues(_ra.Doc, elem, param2Value);
            this.FillThisFromMap(param2Value);
        }

        /// <summary>
        /// Clears several elements the same way as ClearAndGetPrevious, but the map is not read
        /// back, so this object ends fully blank. A null or empty list returns before ClearAll and
        /// leaves the state untouched.
        /// </summary>
        public void Clear(IList<ElementId> ids)
        {
            if (ids == null || ids.Count == 0)
                return;

            this.ClearAll();
            // Fill map with blank vars, so they can be returned
            var param2Value = this.FillMapFromThis(true, true);
            foreach (var id in ids)
            {
                var elem = _ra.Doc.GetElement(id);
                if (elem != null)
                {
                    var par2Val = new Dictionary<string, string>(param2Value);
                    this._parametersService.ClearParametersValues(_ra.Doc, elem, par2Val);
                }
            }
        }

        /// <summary>
        /// Unlike Set, the map is not copied, so the values the service writes into it are what
        /// FillThisFromMap loads afterwards.
        /// </summary>
        public void SetAndGetPrevious(Element elem)
        {
            // Fill map, but not empty
            var param2Value = FillMapFromThis(true, false);

            this._parametersService.SetParametersValues(_ra.Doc, elem, param2Value);
            this.FillThisFromMap(param2Value);
        }

        public void GetCurrent(Element elem)
        {
            // Fill map with blank vars, so they can be returned
            var param2Value = this.FillMapFromThis(true, true);
            // The map carries the current field values, not blanks, for every key; any key the
            // service does not overwrite keeps its present value after the read-back.
            this._parametersService.GetParametersValues(_ra.Doc, elem, param2Value);
            this.FillThisFromMap(param2Value);
        }

        public void ClearAllElements(IElementService elementService)
        {
            // Only non-empty fields, project id excluded, drive the search, so a state holding
            // just a spec id "S" finds elements by "S" alone.
            var param2Value = FillMapFromThis(false, false);
            var elements = elementService.GetTypeElementsMatchingAnyParameterValue(_ra.Doc, param2Value);

            // A fresh state keeps project_id from RevitAccess, so this map holds the current
            // project id and empty strings for the other ten keys.
            var param2Blank = new AssociationState(_ra, _parametersService)
                .FillMapFromThis(true, true);
            foreach (var elem in elements)
            {
                var par2Val = new Dictionary<string, string>(param2Blank);
                // Each element is cleared in its own document, which need not be _ra.Doc.
                this._parametersService.ClearParametersValues(elem.Document, elem, par2Val);
            }
        }
        /// <summary>
        /// Works like ClearAllElements, but the search runs over materials.
        /// </summary>
        public void ClearAllMaterials(IElementService elementService)
        {
            var param2Value = FillMapFromThis(false, false);
            var elements = elementService.GetMaterialsMatchingAnyParameterValue(_ra.Doc, param2Value);

            var param2Blank = new AssociationState(_ra, _parametersService)
                .FillMapFromThis(true, true);
            foreach (var elem in elements)
            {
                var par2Val = new Dictionary<string, string>(param2Blank);
                this._parametersService.ClearParametersValues(elem.Document, elem, par2Val);
            }
        }

        public string schedule_id
        {
            get { return schedule_id_impl; }
            set { schedule_id_impl = value; }
        }
        public string schedule_title
        {
            get { return schedule_title_impl; }
            set { schedule_title_impl = value; }
        }

        /// <summary>
        /// Copies all eleven values, but not the RevitAccess or the parameter service.
        /// </summary>
        public void CopyFrom(AssociationState other)
        {
            this.project_id = other.project_id;
            this.spec_id = other.spec_id;
            this.section_id = other.section_id;
            this.section_title = other.section_title;
            this.section_code = other.section_code;
            this.schedule_id_impl = other.schedule_id_impl;
            this.schedule_title_impl = other.schedule_title_impl;
            this.product_type = other.product_type;
            this.product_code = other.product_code;
            this.product_type_id = other.product_type_id;
            this.product_code_id = other.product_code_id;
        }

        /// <summary>
        /// Product type takes precedence: with product_type_id "42" and section_id "7" this returns
        /// "product_type"; with only section_id set it returns "section"; with neither set it
        /// returns "".
        /// </summary>
        public string association_type
        {
            get {
                if (!string.IsNullOrEmpty(this.product_type_id))
                    return "product_type";
                if (!string.IsNullOrEmpty(this.section_id))
                    return "section";
                return "";
            }
        }
        /// <summary>
        /// The same order as association_type: with both set the id is the product type id.
        /// </summary>
        public string association_id
        {
            get {
                if (!string.IsNullOrEmpty(this.product_type_id))
                    return this.product_type_id;
                if (!string.IsNullOrEmpty(this.section_id))
                    return this.section_id;
                return "";
            }
        }

        /// <summary>
        /// True when either id is non-empty; association_id returns "" rather than null, so null
        /// fields are covered as well.
        /// </summary>
        public Boolean isAssociated()
        {
            return association_id != "";
        }

        // Utilities

        private void ClearAll()
        {
            // project_id is blanked too; after a read-back it returns only if a spec id was found.
            this.project_id = "";
            this.spec_id = this.section_id = this.section_title = this.section_code = this.schedule_id_impl = this.schedule_title_impl = "";
            this.product_type = this.product_code = this.product_type_id = this.product_code_id = "";
        }

        /// <summary>
        /// Each field is null-checked because public fields may hold null; a null field stays null.
        /// </summary>
        private void TrimAll()
        {
            if (this.project_id != null) this.project_id = this.project_id.Trim();
            if (this.spec_id != null) this.spec_id = this.spec_id.Trim();
            if (this.section_id != null) this.section_id = this.section_id.Trim();
            if (this.section_title != null) this.section_title = this.section_title.Trim();
            if (this.section_code != null) this.section_code = this.section_code.Trim();
            if (this.schedule_id_impl != null) this.schedule_id_impl = this.schedule_id_impl.Trim();
            if (this.schedule_title_impl != null) this.schedule_title_impl = this.schedule_title_impl.Trim();
            if (this.product_type != null) this.product_type = this.product_type.Trim();
            if (this.product_code != null) this.product_code = this.product_code.Trim();
            if (this.product_type_id != null) this.product_type_id = this.product_type_id.Trim();
            if (this.product_code_id != null) this.product_code_id = this.product_code_id.Trim();
        }

        /// <summary>
        /// Missing keys give "", and GarnonexSpecProjectID is never read. project_id comes from
        /// RevitAccess only when a spec id came back: " S1 " yields spec_id "S1" and the current
        /// project id after trimming.
        /// </summary>
        private void FillThisFromMap(Dictionary<string, string> param2Value)
        {
            this.spec_id = param2Value.ContainsKey("GarnonexSpecSpecificationID") ? param2Value["GarnonexSpecSpecificationID"] : "";
            this.section_id = param2Value.ContainsKey("GarnonexSpecSectionID") ? param2Value["GarnonexSpecSectionID"] : "";
            this.section_title = param2Value.ContainsKey("GarnonexSpecSectionTitle") ? param2Value["GarnonexSpecSectionTitle"] : "";
            this.section_code = param2Value.ContainsKey("GarnonexSpecSectionCode") ? param2Value["GarnonexSpecSectionCode"] : "";
            this.schedule_id_impl = param2Value.ContainsKey("GarnonexSpecScheduleID") ? param2Value["GarnonexSpecScheduleID"] : "";
            this.schedule_title_impl = param2Value.ContainsKey("GarnonexSpecScheduleName") ? param2Value["GarnonexSpecScheduleName"] : "";

            this.product_type = param2Value.ContainsKey("GarnonexSpecProductType") ? param2Value["GarnonexSpecProductType"] : "";
            this.product_code = param2Value.ContainsKey("GarnonexSpecProductCode") ? param2Value["GarnonexSpecProductCode"] : "";
            this.product_type_id = param2Value.ContainsKey("GarnonexSpecProductTypeID") ? param2Value["GarnonexSpecProductTypeID"] : "";
            this.product_code_id = param2Value.ContainsKey("GarnonexSpecProductCodeID") ? param2Value["GarnonexSpecProductCodeID"] : "";

            this.project_id = string.IsNullOrEmpty(this.spec_id) ? "" : _ra.ProjectId;

            TrimAll();
        }

        /// <summary>
        /// Trims first, so a field holding only spaces counts as empty. With inclEmptyValues true
        /// every key is present, and null fields go in as null values; with it false, null and
        /// empty fields are left out. inclProject false drops the project key in both cases.
        /// </summary>
        public Dictionary<string, string> FillMapFromThis(bool inclProject, bool inclEmptyValues)
        {
            TrimAll();

            var param2Val = new Dictionary<string, string>();

            if (inclProject) {
                if (inclEmptyValues || !string.IsNullOrEmpty(this.project_id)) param2Val["GarnonexSpecProjectID"] = this.project_id; 
            }
            if (inclEmptyValues || !string.IsNullOrEmpty(this.spec_id)) param2Val["GarnonexSpecSpecificationID"] = this.spec_id;
            if (inclEmptyValues || !string.IsNullOrEmpty(this.section_id)) param2Val["GarnonexSpecSectionID"] = this.section_id;
            if (inclEmptyValues || !string.IsNullOrEmpty(this.section_title)) param2Val["GarnonexSpecSectionTitle"] = this.section_title;
            if (inclEmptyValues || !string.IsNullOrEmpty(this.section_code)) param2Val["GarnonexSpecSectionCode"] = this.section_code;
            if (inclEmptyValues || !string.IsNullOrEmpty(this.schedule_id_impl)) param2Val["GarnonexSpecScheduleID"] = this.schedule_id_impl;
            if (inclEmptyValues || !string.IsNullOrEmpty(this.schedule_title_impl)) param2Val["GarnonexSpecScheduleName"] = this.schedule_title_impl;

            if (inclEmptyValues || !string.IsNullOrEmpty(this.product_type)) param2Val["GarnonexSpecProductType"] = this.product_type;
            if (inclEmptyValues || !string.IsNullOrEmpty(this.product_code)) param2Val["GarnonexSpecProductCode"] = this.product_code;
            if (inclEmptyValues || !string.IsNullOrEmpty(this.product_type_id)) param2Val["GarnonexSpecProductTypeID"] = this.product_type_id;
            if (inclEmptyValues || !string.IsNullOrEmpty(this.product_code_id)) param2Val["GarnonexSpecProductCodeID"] = this.product_code_id;

            return param2Val;
        }
    }
}
