/*
 * Handles each request payload (the Out_ types) against the active Revit document and answers with
 * an In_ payload. Every Proc_ method receives the request and a RevitAccess for that document. The
 * association handlers first check that the request targets this document, or the project and
 * specification already stored in it. They then resolve model_id into an element type and read,
 * write or clear association data through AssociationState, the document's extensible storage or
 * the parameters service. Failed checks come back as error payloads, except in the view, unlink
 * and update handlers, which throw on a bad model_id. A null return means no reply event is built.
 */
namespace Garnonex.Plugin.Garnonex.Base.Scripting
{
    using global::Garnonex.Plugin.Base.ExtensibleStorage.RevitDocument;
    using global::Garnonex.Plugin.Base.Extensions;
    using global::Garnonex.Plugin.Base.Interfaces;
    using global::Garnonex.Plugin.Base.Versioning;
    using global::Garnonex.Plugin.Chorus.Base.Service;
    using selraDex.Plugin.Garnonex.Base.Scripting;
    using selraDex.Plugin.Garnonex.Base.Service;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;

    internal partial class JsonEventProcessor
    {
        /// <summary>
        /// Services supplied once through the constructor and shared by every handler: parameters
        /// and element services feed AssociationState and material data, the document service
        /// selects instances, and the versioning and panel services serve the update handlers.
        /// </summary>
        private IParametersService ParametersService;
        private IVersioningService VersioningService;
        private IDockablePanelService PanelService;
        private IGarnonexRevitDocumentService DocumentService;
        private IElementService ElementService;

        /// <summary>
        /// Only stores the services; nothing is checked for null here, so a missing service fails
        /// later, in the first handler that uses it.
        /// </summary>
        public JsonEventProcessor(IParametersService parametersService, IVersioningService versioningService, IDockablePanelService panelService, IGarnonexRevitDocumentService documentService, IElementService elementService)
        {
            ParametersService = parametersService;
            VersioningService = versioningService;
            PanelService = panelService;
            DocumentService = documentService;
            ElementService = elementService;
        }

        /// <summary>
        /// Acknowledges with a fixed message; neither the argument nor the document is read.
        /// </summary>
        public IPayload Proc_LoginUserSuccess(Out_LoginUserSuccess arg, RevitAccess ra)
        {
            return new In_LoginUserSuccessInfo()
            {
                message = "Login success",
            };
        }

        /// <summary>
        /// Acknowledges with a fixed message; neither the argument nor the document is read.
        /// </summary>
        public IPayload Proc_LogoutUserSuccess(Out_LogoutUserSuccess arg, RevitAccess ra)
        {
            return new In_LogoutUserSuccessInfo()
            {
                message = "Logout success",
            };
        }

        /// <summary>
        /// Acknowledges with a fixed message; the project id in the argument is not stored here.
        /// </summary>
        public IPayload Proc_SetProjectId(Out_SetProjectId arg, RevitAccess ra)
        {
            return new In_SuccessSetProjectId()
            {
                message = "Set project id success",
            };
        }

        /// <summary>
        /// Reports which document is active, so the sender can use its guid in later requests that
        /// are checked against doc.Id().
        /// </summary>
        public IPayload Proc_GetSelectedModel(Out_GetSelectedModel arg, RevitAccess ra)
        {
            Document doc = ra.Doc;
            var activeDoc = doc.Id();
            // For a document that has never been saved, PathName is an empty string, so the
            // reported filename is empty as well.
            var activeDocFilename = Path.GetFileName(doc.PathName);
            return new In_GetSelectedModel()
            {
                guid = activeDoc,
                filename = activeDocFilename,
            };
        }

        // Created: 2020-04-23 - Modifies specification association settings, adds specification to the association
        public IPayload Proc_AssociateSpecifications(Out_AssociateSpecifications arg, RevitAccess ra)
        {
            // "payload": { "guid": "2b91b847-a464-4b82-8229-6918afc33ec9", "project_id": "70c6069f-cd10-4c6e-8d5f-e49d206821c0", "project_name": "The first project updated", "specification_id": "7519d88c-d3df-4247-98e5-07a28326f556", "specification_name": "Visual_concrete_V1"}}

            Document doc = ra.Doc;
            // The association is written only into the document the sender named; a request built
            // for another open model is refused before any storage is read.
            if (doc.Id() != arg.guid)
            {
                return new In_ErrorAssociateSpecifications()
                {
                    message = "Current document is different then requested.",
                };
            }

            string prevProjectId;
            HashSet<string> prevSpecificationIds;

            // The document-level storage holds one project id and a set of specification ids for
            // the whole document.
            var revitDocAssociationStorage = new RevitDocumentExtensibleStorage();
            revitDocAssociationStorage.GetAssociation(doc, out prevProjectId, out prevSpecificationIds);
            // An empty stored project id means the document is not associated yet, so any project
            // is accepted. Otherwise it must match: with "P1" stored, a request for "P2" is
            // refused and nothing is changed.
            if (!string.IsNullOrEmpty(prevProjectId) && prevProjectId != arg.project_id)
            {
                return new In_ErrorAssociateSpecifications()
                {
                    message = $"Current document is associated to different project id={prevProjectId}",
                };
            }

            // Store association into revit document
            if (!string.IsNullOrEmpty(arg.specification_id))
            {
                // Adding to the set keeps a specification id only once, so repeating the same
                // request stores the same set. With no specification_id, the storage is left
                // untouched but the project info is still written below.
                prevSpecificationIds.Add(arg.specification_id);
                revitDocAssociationStorage.SetAssociation(doc, arg.project_id, prevSpecificationIds);
            }
            // Store info about project
            ParametersService.SetProjectInfo(doc, arg.project_id, arg.project_name);

            // The reply echoes the request's project and specification ids together with the
            // document's own guid.
            return new In_SuccessAssociateSpecifications()
            {
                message = "Success associate specifications",
                guid = doc.Id(),
                project_id = arg.project_id,
                specification_id = arg.specification_id,
            };
        }

        // Created: 2020-07-07 - Removes specification association settings ale make related cleanup in revit
        public IPayload Proc_RemoveAssociationSpecifications(Out_RemoveAssociationSpecifications arg, RevitAccess ra)
        {
            // "payload": { "guid": "2b91b847-a464-4b82-8229-6918afc33ec9", "project_id": "70c6069f-cd10-4c6e-8d5f-e49d206821c0", "project_name": "The first project updated", "specification_id": "7519d88c-d3df-4247-98e5-07a28326f556", "specification_name": "Visual_concrete_V1"}}

            Document doc = ra.Doc;
            // The same document and project checks as in the associate handler guard the removal.
            if (doc.Id() != arg.guid)
            {
                return new In_ErrorRemoveAssociationSpecifications()
                {
                    message = "Current document is different then requested.",
                };
            }

            string prevProjectId;
            HashSet<string> prevSpecificationIds;

            // Reads the current project id and specification set so that one id can be removed
            // while the others are kept.
            var revitDocAssociationStorage = new RevitDocumentExtensibleStorage();
            // Read existing association stored in revit document
            revitDocAssociationStorage.GetAssociation(doc, out prevProjectId, out prevSpecificationIds);
            // A document tied to another project is refused, so a removal for one project cannot
            // clear another project's specifications.
            if (!string.IsNullOrEmpty(prevProjectId) && prevProjectId != arg.project_id)
            {
                return new In_ErrorAssociateSpecifications()
                {
                    message = $"Current document is associated to different project id={prevProjectId}",
                };
            }

            // Store association into revit document
            if (!string.IsNullOrEmpty(arg.specification_id))
            {
                ///Remove specification from Ids
                prevSpecificationIds.Remove(arg.specification_id);

                //If there remain specifications, store it to Extensible storage entity
                if (prevSpecificationIds.Count > 0)
                {
                    // For example, stored {A, B} with B removed leaves {A}, which is written back
                    // under the same project id.
                    revitDocAssociationStorage.SetAssociation(doc, arg.project_id, prevSpecificationIds);
                }

                //.. else delete the entity
                else
                {
                    // When the last specification goes, for example {A} with A removed, both the
                    // storage entity and the project info are dropped, so the document reads as
                    // unassociated.
                    revitDocAssociationStorage.ClearAssociation(doc);
                    ParametersService.RemoveProjectInfo(doc);
                }
            }

            ///Clean all elements and materials:
            var associationObject = new AssociationState(ra, ParametersService);
            // Element and material cleanup runs even when specification_id is empty, with spec_id
            // set to that empty value.
            associationObject.spec_id = arg.specification_id;
            associationObject.ClearAllElements(ElementService);
            associationObject.ClearAllMaterials(ElementService);

            return new In_SuccessRemoveAssociationSpecifications()
            {
                message = "Success remove association specifications",
                guid = doc.Id(),
                project_id = arg.project_id,
                specification_id = arg.specification_id,
            };
        }



        /// <summary>
        /// Describes the first selected element's type, but only when the request's project and
        /// specification match those RevitAccess reads for the document.
        /// </summary>
        public IPayload Proc_GetSpecificationsSectionsModel(Out_GetSpecificationsSectionsModel arg, RevitAccess ra)
        {
            Document doc = ra.Doc;

            // Check association, if different project id or specification id is not associated then do not process
            if ((ra.ProjectId != arg.project_id) || !ra.SpecificationsIds.Contains(arg.specification_id))
            {
                return new In_ElementNotSelected()
                {
                    message = "Current document is different then requested.",
                };
            }

            // With several elements selected, only the first id the selection returns is used.
            var elementIds = ra.UIDocument.Selection.GetElementIds();
            if (elementIds.Count == 0)
            {
                return new In_ElementNotSelected()
                {
                    message = "No any element is selected.",
                };
            }
            var revitSelectedId = elementIds.First();
            var selectedElement = doc.GetElement(revitSelectedId);
            // A selected element with no type gives InvalidElementId, and then doc.GetElement
            // returns null, which is answered as no element selected.
            var elementTypeId = selectedElement.GetTypeId();
            var type = doc.GetElement(elementTypeId);
            if (type == null)
            {
                return new In_ElementNotSelected()
                {
                    message = "The selected element has no type.",
                };
            }

            // Materials, dimensions and properties are all read from the element type, not the
            // selected instance, so every instance of that type gives the same answer.
            return new In_GetSectionsModel()
            {
                model_id = type.model_id(),
                model_name = type.model_name(),
                materials = RevitMaterialData.getMaterialData(type, ra, ParametersService, ElementService),
                dimensions = RevitParameterData.getDimensionData(type),
                properties = RevitParameterData.getParameterData(type, true),
            };
        }

        /// <summary>
        /// Replaces whatever association the type has with a section association, after the same
        /// project and specification check as the read handlers.
        /// </summary>
        public IPayload Proc_AssociateSections(Out_AssociateSections arg, RevitAccess ra)
        {
            Document doc = ra.Doc;

            // Check association, if different project id or specification id is not associated then do not process
            if (ra.ProjectId != arg.project_id ||
                !ra.SpecificationsIds.Contains(arg.specification_id))
            {
                return new In_ErrorAssociateSections()
                {
                    message = "Current document is different then requested.",
                };
            }

            // model_id is the element type id as a string; a value that does not parse is refused
            // before the document is queried.
            var elementTypeId = RevitTools.String2ElementId(arg.model_id);
            if (elementTypeId == null || elementTypeId == ElementId.InvalidElementId)
            {
                return new In_ErrorAssociateSections()
                {
                    message = $"Wrong model_id={arg.model_id}",
                };
            }

            // A well-formed id that names no element in this document gives null and is answered
            // with an error.
            var type = doc.GetElement(elementTypeId);
            if (type == null)
            {
                return new In_ErrorAssociateSections()
                {
                    message = $"Could not open element id={RevitTools.ElementId2Long(elementTypeId)}",
                };
            }

            // Clear any existing associations
            var prevState = new AssociationState(ra, ParametersService);
            // Clearing must come first: this state object captures the old association as it
            // clears it, and its association_type and association_id are returned as prev_type and
            // prev_id.
            prevState.ClearAndGetPrevious(type);

            // Store association type
            var assocObject = new AssociationState(ra, ParametersService);
            assocObject.spec_id = arg.specification_id;
            assocObject.section_id = arg.section_id;
            assocObject.section_title = arg.section_title;
            assocObject.section_code = arg.section_code;
            assocObject.schedule_id = arg.schedule_id;
            assocObject.schedule_title = arg.schedule_name;
            // A separate state object writes the new section fields, so the captured previous
            // values are not overwritten.
            assocObject.SetAndGetPrevious(type);


            // material_id is always empty, and a null schedule_id is sent back as an empty string.
            return new In_SuccessAssociateSections()
            {
                message = "Success associate sections",
                model_id = type.model_id(),
                model_name = type.model_name(),

                section_id = arg.section_id,
                material_id = "",
                schedule_id = arg.schedule_id != null ? arg.schedule_id : "",

                prev_type = prevState.association_type,
                prev_id = prevState.association_id,
            };
        }

        /// <summary>
        /// Removes the type's association and reports what was removed.
        /// </summary>
        public IPayload Proc_RemoveAssociationSections(Out_RemoveAssociationSections arg, RevitAccess ra)
        {
            Document doc = ra.Doc;

            // Check association, if different project id or specification id is not associated then do not process
            if (ra.ProjectId != arg.project_id ||
                !ra.SpecificationsIds.Contains(arg.specification_id))
            {
                return new In_ErrorRemoveAssociationSections()
                {
                    message = "Current document is different then requested.",
                };
            }

            var elementTypeId = RevitTools.String2ElementId(arg.model_id);
            if (elementTypeId == null || elementTypeId == ElementId.InvalidElementId)
            {
                return new In_ErrorRemoveAssociationSections()
                {
                    message = $"Wrong model_id={arg.model_id}",
                };
            }

            var type = doc.GetElement(elementTypeId);
            if (type == null)
            {
                return new In_ErrorRemoveAssociationSections()
                {
                    message = $"Could not open element id={RevitTools.ElementId2Long(elementTypeId)}",
                };
            }


            // Clear and remove association type
            var prevState = new AssociationState(ra, ParametersService);
            // After this call, prevState holds the values that were stored on the type, which the
            // reply returns as section_id and schedule_id.
            prevState.ClearAndGetPrevious(type);

            // When the type had no association, the reply still reports success, with whatever
            // empty values prevState holds.
            return new In_SuccessRemoveAssociationSections()
            {
                message = "Success remove association sections",
                model_id = type.model_id(),
                model_name = type.model_name(),

                section_id = prevState.section_id,
                material_id = "", // Remove association for all deep materials
                schedule_id = prevState.schedule_id,
            };
        }

        /// <summary>
        /// Clears association data from explicit lists of element and material ids, with no
        /// project, specification or document check.
        /// </summary>
        public IPayload Proc_RemoveAssociationDetail(Out_RemoveAssociationDetail arg, RevitAccess ra)
        {
            var asoc = new AssociationState(ra, ParametersService);

            var elements = new List<ElementId>();
            foreach (var element in arg.elements)
            {
                var elementId = RevitTools.String2ElementId(element);
                // Ids that do not parse are skipped silently, so a partly bad list still clears
                // the valid entries.
                if (elementId != null && elementId != ElementId.InvalidElementId)
                {
                    elements.Add(elementId);
                }
            }
            // Elements and materials are cleared in two separate calls on the same state object.
            asoc.Clear(elements);

            var materials = new List<ElementId>();
            foreach (var material in arg.materials)
            {
                var materialId = RevitTools.String2ElementId(material);
                if (materialId != null && materialId != ElementId.InvalidElementId)
                {
                    materials.Add(materialId);
                }
            }
            // Only ids that parsed reach this call, so a list with no valid ids clears nothing.
            asoc.Clear(materials);

            return new In_SuccessRemoveAssociationDetail()
            {
                message = "Success remove association detail",
            };
        }

        /// <summary>
        /// Same flow as the sections model handler, answered with a product type model payload
        /// instead.
        /// </summary>
        public IPayload Proc_GetSpecificationsProductTypeModel(Out_GetSpecificationsProductTypeModel arg, RevitAccess ra)
        {
            Document doc = ra.Doc;

            // Check association, if different project id or specification id is not associated then do not process
            if (ra.ProjectId != arg.project_id || !ra.SpecificationsIds.Contains(arg.specification_id))
            {
                return new In_ErrorRemoveAssociationSections()
                {
                    message = "Current document is different then requested.",
                };
            }
            // Only the first selected id is used, as in the sections model handler.
            var elementIds = ra.UIDocument.Selection.GetElementIds();
            if (elementIds.Count == 0)
            {
                return new In_ElementNotSelected()
                {
                    message = "No any element is selected.",
                };
            }
            // The element type of the first selected element supplies the data in the reply.
            var revitSelectedId = elementIds.First();
            var selectedElement = doc.GetElement(revitSelectedId);
            var elementTypeId = selectedElement.GetTypeId();
            var type = doc.GetElement(elementTypeId);
            if (type == null)
            {
                return new In_ElementNotSelected()
                {
                    message = "The selected element has no type.",
                };
            }

            return new In_GetProductTypeModel()
            {
                model_id = type.model_id(),
                model_name = type.model_name(),
                materials = RevitMaterialData.getMaterialData(type, ra, ParametersService, ElementService),
                dimensions = RevitParameterData.getDimensionData(type),
                properties = RevitParameterData.getParameterData(type, true),
            };
        }

        /// <summary>
        /// Associates a product type in one of two modes. AssocElement replaces the type's whole
        /// association and also writes the listed materials. AssocMaterial writes only the listed
        /// materials and keeps the type's association. Any other value passes validation and
        /// returns success without writing anything.
        /// </summary>
        public IPayload Proc_AssociateProductType(Out_AssociateProductType arg, RevitAccess ra)
        {
            Document doc = ra.Doc;

            // Check association, if different project id or specification id is not associated then do not process
            if (ra.ProjectId != arg.project_id ||
                !ra.SpecificationsIds.Contains(arg.specification_id))
            {
                return new In_ErrorAssociateProductType()
                {
                    message = "Current document is different then requested.",
                };
            }

            // The same model_id parsing and lookup as the section handlers, answered with product
            // type error payloads.
            var elementTypeId = RevitTools.String2ElementId(arg.model_id);
            if (elementTypeId == null || elementTypeId == ElementId.InvalidElementId)
            {
                return new In_ErrorAssociateProductType()
                {
                    message = $"Wrong model_id={arg.model_id}",
                };
            }

            var type = doc.GetElement(elementTypeId);
            if (type == null)
            {
                return new In_ErrorAssociateProductType()
                {
                    message = $"Could not open element id={RevitTools.ElementId2Long(elementTypeId)}",
                };
            }

            // prev_type and prev_id stay null unless the AssocElement branch clears an existing
            // association.
            string prev_type = null;
            string prev_id = null;

            // If we are associating to full product type, then we need to replace existing association
            if (arg.associationType == Out_AssociateProductType.AssocType.AssocElement)
            {
                // Clear existing association, store previous state
                var prevState = new AssociationState(ra, ParametersService);
                // The old association is cleared and captured before the new one is written, so
                // the reply can report what was replaced.
                prevState.ClearAndGetPrevious(type);
                prev_type = prevState.association_type;
                prev_id = prevState.association_id;
                // Store association type
                var assocObject = new AssociationState(ra, ParametersService);
                // This state carries the product type, product code, specification, section and
                // schedule fields written onto the type.
                assocObject.product_type_id = arg.product_type_id;
                assocObject.product_code_id = arg.product_code_id;
                assocObject.product_type = arg.product_type;
                assocObject.product_code = arg.product_code;
                assocObject.spec_id = arg.specification_id;
                assocObject.section_id = arg.section_id;
                assocObject.section_title = arg.section_title;
                assocObject.section_code = arg.section_code;
                assocObject.schedule_id = arg.schedule_id;
                assocObject.schedule_title = arg.schedule_name;
                // Writes those fields onto the type itself; the values it returns are not used.
                assocObject.SetAndGetPrevious(type); // ignore
            }

            // If we are associating to product type materials parameters then we are not replacing existing association - only overwrite specific parameters
            if (arg.associationType == Out_AssociateProductType.AssocType.AssocElement ||
                arg.associationType == Out_AssociateProductType.AssocType.AssocMaterial)
            {
                // arg.material_id is read as a list separated by ',' and turned into element ids
                // for the material writes.
                var elementIds = RevitTools.GetElementsIdsFromString(arg.material_id, ',');
                // Store association
                var assocObject = new AssociationState(ra, ParametersService);
                assocObject.product_type_id = arg.product_type_id;
                assocObject.product_code_id = arg.product_code_id;
                assocObject.product_type = arg.product_type;
                assocObject.product_code = arg.product_code;
                assocObject.spec_id = arg.specification_id;
                assocObject.section_id = arg.section_id;
                assocObject.section_title = arg.section_title;
                assocObject.section_code = arg.section_code;
                assocObject.schedule_id = arg.schedule_id;
                assocObject.schedule_title = arg.schedule_name;
                // Set writes the same fields onto each listed material without clearing first,
                // which is what lets AssocMaterial update materials while the type's association
                // stays as it was.
                assocObject.Set(elementIds);
            }

            // The reply echoes the request's values, not values read back from the document,
            // except model_id and model_name, which come from the type.
            return new In_SuccessAssociateProductType()
            {
                message = "Success associate product type",
                product_type_id = arg.product_type_id,
                model_id = type.model_id(),
                model_name = type.model_name(),

                section_id = arg.section_id,
                material_id = "",
                schedule_id = arg.schedule_id != null ? arg.schedule_id : "",
                prev_type = prev_type,
                prev_id = prev_id,
            };
        }

        /// <summary>
        /// Clears the type's association and then the listed materials, after the usual project,
        /// specification and model_id checks.
        /// </summary>
        public IPayload Proc_RemoveAssociationProductType(Out_RemoveAssociationProductType arg, RevitAccess ra)
        {
            Document doc = ra.Doc;

            // Check association, if different project id or specification id is not associated then do not process
            if (ra.ProjectId != arg.project_id ||
                !ra.SpecificationsIds.Contains(arg.specification_id))
            {
                return new In_ErrorRemoveAssociationProductType()
                {
                    message = "Current document is different then requested.",
                };
            }

            var elementTypeId = RevitTools.String2ElementId(arg.model_id);
            if (elementTypeId == null || elementTypeId == ElementId.InvalidElementId)
            {
                return new In_ErrorRemoveAssociationProductType()
                {
                    message = $"Wrong model_id={arg.model_id}",
                };
            }

            var type = doc.GetElement(elementTypeId);
            if (type == null)
            {
                return new In_ErrorRemoveAssociationProductType()
                {
                    message = $"Could not open element id={RevitTools.ElementId2Long(elementTypeId)}",
                };
            }

            // Clear existing association
            var prevState = new AssociationState(ra, ParametersService);
            // Clearing the type first fills prevState with the type's old association, which the
            // reply reports.
            prevState.ClearAndGetPrevious(type);

            // Materials are cleared whether or not the type had an association.
            var elementIds = RevitTools.GetElementsIdsFromString(arg.material_id, ',');
            prevState.Clear(elementIds);


            // product_type_id, section_id and schedule_id come from the cleared type, not from the
            // request.
            return new In_SuccessRemoveAssociationProductType()
            {
                message = "Success remove association product type",
                product_type_id = prevState.product_type_id,
                model_id = type.model_id(),
                model_name = type.model_name(),

                section_id = prevState.section_id,
                material_id = "", // Remove association for all deep materials
                schedule_id = prevState.schedule_id,
            };
        }

        /// <summary>
        /// Selects instances of the given type in the document. A bad model_id throws instead of
        /// returning an error payload, so the failure reaches the dispatcher as an exception.
        /// </summary>
        public IPayload Proc_ViewModelItem(Out_ViewModelItem arg, RevitAccess ra)
        {
            var elementTypeId = RevitTools.String2ElementId(arg.model_id);
            if (elementTypeId == null || elementTypeId == ElementId.InvalidElementId)
            {
                // Unlike the association handlers, this throws; the dispatcher rethrows it with
                // this message.
                throw new Exception($"Wrong model_id={arg.model_id}");
            }

            // The document service receives the id as a long value rather than an ElementId.
            DocumentService.SelectInstanceOfType(RevitTools.ElementId2Long(elementTypeId));

            return new In_ViewingModelItem()
            {
                message = "User currently viewing model item",
            };
        }

        /// <summary>
        /// Identical to Proc_ViewModelItem except for the reply type and message.
        /// </summary>
        public IPayload Proc_ViewWarningItem(Out_ViewWarningItem arg, RevitAccess ra)
        {
            var elementTypeId = RevitTools.String2ElementId(arg.model_id);
            if (elementTypeId == null || elementTypeId == ElementId.InvalidElementId)
            {
                throw new Exception($"Wrong model_id={arg.model_id}");
            }

            DocumentService.SelectInstanceOfType(RevitTools.ElementId2Long(elementTypeId));

            return new In_ViewingWarningItem()
            {
                message = "User currently viewing warning item",
            };
        }

        /// <summary>
        /// Identical to Proc_ViewModelItem except for the reply type and message.
        /// </summary>
        public IPayload Proc_ViewErrorItem(Out_ViewErrorItem arg, RevitAccess ra)
        {
            var elementTypeId = RevitTools.String2ElementId(arg.model_id);
            if (elementTypeId == null || elementTypeId == ElementId.InvalidElementId)
            {
                throw new Exception($"Wrong model_id={arg.model_id}");
            }

            DocumentService.SelectInstanceOfType(RevitTools.ElementId2Long(elementTypeId));

            return new In_ViewingErrorItem()
            {
                message = "User currently viewing error item",
            };
        }

        /// <summary>
        /// Clears the type's association. A well-formed id that names no element is still
        /// acknowledged as unlinked.
        /// </summary>
        public IPayload Proc_UnlinkWarningItem(Out_UnlinkWarningItem arg, RevitAccess ra)
        {
            var elementTypeId = RevitTools.String2ElementId(arg.model_id);
            if (elementTypeId == null || elementTypeId == ElementId.InvalidElementId)
            {
                throw new Exception($"Wrong model_id={arg.model_id}");
            }

            var type = ra.Doc.GetElement(elementTypeId);
            // Clearing is skipped when the id resolves to nothing; nothing is reported back about
            // that case.
            if (type != null)
            {
                var associationObject = new AssociationState(ra, ParametersService);
                associationObject.ClearAndGetPrevious(type);
            }

            return new In_UnlinkWarningItem()
            {
                message = "User currently unlinked warning item",
            };
        }

        /// <summary>
        /// Does the same clearing as Proc_UnlinkWarningItem and differs only in the reply type.
        /// </summary>
        public IPayload Proc_UpdateWarningItem(Out_UpdateWarningItem arg, RevitAccess ra)
        {
            var elementTypeId = RevitTools.String2ElementId(arg.model_id);
            if (elementTypeId == null || elementTypeId == ElementId.InvalidElementId)
            {
                throw new Exception($"Wrong model_id={arg.model_id}");
            }

            var type = ra.Doc.GetElement(elementTypeId);
            if (type != null)
            {
                var associationObject = new AssociationState(ra, ParametersService);
                associationObject.ClearAndGetPrevious(type);
            }

            return new In_UpdateWarningItem()
            {
                message = "User currently updated warning item",
            };
        }

        /// <summary>
        /// Does the same clearing as Proc_UnlinkWarningItem and differs only in the reply type.
        /// </summary>
        public IPayload Proc_UnlinkErrorItem(Out_UnlinkErrorItem arg, RevitAccess ra)
        {
            var elementTypeId = RevitTools.String2ElementId(arg.model_id);
            if (elementTypeId == null || elementTypeId == ElementId.InvalidElementId)
            {
                throw new Exception($"Wrong model_id={arg.model_id}");
            }

            var type = ra.Doc.GetElement(elementTypeId);
            if (type != null)
            {
                var associationObject = new AssociationState(ra, ParametersService);
                associationObject.ClearAndGetPrevious(type);
            }

            return new In_UnlinkErrorItem()
            {
                message = "User currently unlinked error item",
            };
        }

        /// <summary>
        /// Selects instances of the type in the same way as Proc_ViewModelItem.
        /// </summary>
        public IPayload Proc_ViewSyncItem(Out_ViewSyncItem arg, RevitAccess ra)
        {
            var elementTypeId = RevitTools.String2ElementId(arg.model_id);
            if (elementTypeId == null || elementTypeId == ElementId.InvalidElementId)
            {
                throw new Exception($"Wrong model_id={arg.model_id}");
            }

            DocumentService.SelectInstanceOfType(RevitTools.ElementId2Long(elementTypeId));

            return new In_ViewingItem()
            {
                message = "User currently viewing model item",
            };
        }

        /// <summary>
        /// Remove all elements from Revit which are prepared for Spec ID.
        /// This would be used in a scenario where another Data Source is being switched in
        /// or switching off BIMTag altogether. We just need a way to remove elements BIMTag
        /// added in the past.  We can identify them by Spec, Section, Product Type or Schedule ids.
        /// </summary>
        public IPayload Proc_RemoveItemBySharedParameters(Out_RemoveItemBySharedParameters arg, RevitAccess ra)
        {
            // Only the specification, section, product type and schedule ids are set on a fresh
            // state, and the two clear calls then run with them. Ids missing from the request
            // reach those calls as whatever values the request carries.
            var asoc = new AssociationState(ra, ParametersService);

            asoc.spec_id = arg.GarnonexSpecSpecificationID;
            asoc.section_id = arg.GarnonexSpecSectionID;
            asoc.product_type_id = arg.GarnonexSpecProductTypeID;
            asoc.schedule_id = arg.GarnonexSpecScheduleID;

            asoc.ClearAllElements(ElementService);
            asoc.ClearAllMaterials(ElementService);

            return new In_SuccessRemoveItemBySharedParameters()
            {
                message = "Removed successfully",
            };
        }

        /// <summary>
        /// Returns a reply only when the sender flags an update and the installed version is older
        /// than the latest one. In every other case it returns null, so no reply event is sent.
        /// </summary>
        public IPayload Proc_CheckPluginsVersion(Out_CheckPluginsVersion arg, RevitAccess ra)
        {
            if (arg.isUpdateRequired)
            {
                var installedVersion = VersioningService.GetInstalledVersion();
                // Only the part before the first '_' is parsed; for example "2.3.1_7" becomes
                // Version 2.3.1. A prefix that is not a valid version string makes the Version
                // constructor throw.
                var latestVersion = new Version(arg.latestVersion.Split('_').FirstOrDefault());
                // With 2.2.0 installed and 2.3.1 latest, the reply reports isUpdateRequired with
                // pluginVersion "2.2.0". With 2.3.1 installed, nothing is returned.
                if (installedVersion < latestVersion)
                {
                    return new In_CheckPluginsVersion()
                    {
                        isUpdateRequired = true,
                        pluginVersion = installedVersion.ToString()
                    };
                }
            }
            // Null here means no reply is sent.
            return null;
        }

        /// <summary>
        /// Leaves the update itself to the panel service and sends no reply.
        /// </summary>
        public IPayload Proc_DownloadLatestPluginsVersion(Out_DownloadLatestPluginsVersion arg, RevitAccess ra)
        {
            PanelService.UpdateRequired();
            return null;
        }

        /// <summary>
        /// Reports the association of the element type named by model_id, for types that have one.
        /// </summary>
        public IPayload Proc_Fake_SetCurrentSelectedElement(Out_Fake_SetCurrentSelectedElement arg, RevitAccess ra)
        {
            var elementTypeId = RevitTools.String2ElementId(arg.model_id);
            if (elementTypeId == null || elementTypeId == ElementId.InvalidElementId)
            {
                throw new Exception($"Wrong model_id={arg.model_id}");
            }

            // Ids that resolve to something other than an ElementType give null and end with no
            // reply.
            var element = ra.Doc.GetElement(elementTypeId) as ElementType;
            if (element != null)
            {
                var associationObject = new AssociationState(ra, ParametersService);
                associationObject.GetCurrent(element);

                // Only types with a stored association type get a reply; an unassociated type
                // returns null, so nothing is sent back.
                if (!string.IsNullOrEmpty(associationObject.association_type))
                {
                    var props = RevitParameterData.getParameterData(element, true);
                    return new In_SetCurrentSelectedElement()
                    {
                        model_id = arg.model_id,
                        model_name = element.model_name(),
                        project_id = associationObject.project_id,
                        properties = props,
                    };
                }
            }
            // Null means no reply: either the id named no element type, or the type had no
            // association.
            return null;
        }
    }
}
