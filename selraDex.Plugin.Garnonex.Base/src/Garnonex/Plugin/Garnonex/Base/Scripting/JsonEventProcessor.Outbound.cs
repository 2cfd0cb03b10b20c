/*
 * Queues incoming events and, on each poll, dispatches one to the Proc_ handler whose name matches
 * its event name, wrapping the returned payload as the reply event. It also holds the GetModel
 * handler. That handler joins every element type in the document with every type the request names
 * as associated for this document. For each pair it compares the model the sender holds against
 * the type's stored parameters, properties, dimensions and materials. The result is a list of
 * associated and unassociated types grouped by family, a list of materials, and issues for
 * mismatches or missing objects. getAssociatedModels prepares the request's models before those
 * comparisons run.
 */
namespace Garnonex.Plugin.Garnonex.Base.Scripting
{
    using global::Garnonex.Plugin.Base;
    using global::Garnonex.Plugin.Base.ExtensibleStorage.RevitDocument;
    using global::Garnonex.Plugin.Base.Extensions;
    using global::Garnonex.Plugin.Base.Interfaces;
    using global::Garnonex.Plugin.Chorus.Base.Service;
    using selraDex.Plugin.Garnonex.Base.Scripting;
    using selraDex.Plugin.Garnonex.Base.Service;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Windows;

    /// <summary>
    /// Processes the events coming from Chorus and returns the event to send back as the reply, or
    /// null when no reply is to be sent.
    /// </summary>
    internal partial class JsonEventProcessor
    {
        /// <summary>
        /// Events waiting for processing, in first-in, first-out order; ProcessOutboundEvent only
        /// adds to it, and GetInboundEvent removes one per call.
        /// </summary>
        private Queue<JsonEvent> _outboundEvents = new Queue<JsonEvent>();

        /// <summary>
        /// Nothing runs here; the event waits until the next GetInboundEvent call, when a
        /// UIApplication is available.
        /// </summary>
        public void ProcessOutboundEvent(JsonEvent outboundEvent)
        {
            _outboundEvents.Enqueue(outboundEvent);
        }

        /// <summary>
        /// Processes at most one queued event per call and returns null either when the queue is
        /// empty or when the handler chose not to reply.
        /// </summary>
        public JsonEvent GetInboundEvent(UIApplication uiApp)
        {
            if (_outboundEvents.Count == 0)
            {
                return null;
            }

            // A new RevitAccess is built for each event, so every handler sees the document that
            // is active at that moment.
            var ra = new RevitAccess(uiApp);
            // The event is removed before its handler is looked up, so an event whose handler is
            // missing or throws is not retried.
            var outboundEvent = _outboundEvents.Dequeue();
            var methodName = "Proc_" + outboundEvent.event_name;
            // For example, event_name "GetModel" maps to Proc_GetModel. Type.GetMethod with only a
            // name finds public methods, so the private helpers below cannot be reached this way.
            var method = typeof(JsonEventProcessor).GetMethod(methodName);
            if (method == null)
            {
                throw new Exception($"Method {methodName} not found.");
            }

            IPayload result;
            try
            {
                // The payload is passed as it is, so it must already be an instance of the
                // handler's first parameter type, or Invoke throws.
                result = method.Invoke(this, new object[] { outboundEvent.payload, ra }) as IPayload;
            }
            catch (Exception ex)
            {
                // Invoke wraps an exception thrown by the handler in a TargetInvocationException.
                // Rethrowing with the inner message gives the caller the handler's own text, for
                // example "Wrong model_id=abc". Exceptions without an inner exception are rethrown
                // unchanged.
                if (ex.InnerException != null)
                {
                    throw new Exception(ex.InnerException.Message);
                }
                throw;
            }

            // A null payload, from a handler that returned null or from a result that is not an
            // IPayload, produces no reply event.
            if (result == null)
            {
                return null;
            }
            return JsonEvent.Create(result);
        }

        /// <summary>
        /// Builds the full model report. It sends no reply unless the request's project matches the
        /// document's and its specification is among the document's specifications.
        /// </summary>
        public IPayload Proc_GetModel(Out_GetModel arg, RevitAccess ra)
        {
            // Check association, if different project id or specification id is not associated then do not process
            if (ra.ProjectId != arg.project_id || !ra.SpecificationsIds.Contains(arg.specification_id))
            {
                return null;
            }

            Document doc = ra.Doc;

            var elementIssues = new List<ModelIssue>();
            var materialIssues = new List<ModelIssue>();
            var associatedElements = new Dictionary<string, List<Model_In>>();
            var unassociatedElements = new Dictionary<string, List<Model_In>>();

            // Starts from every model type id the element service finds in the document; ids of
            // types the request associates are added on top of these.
            var elementFamilyIds = ElementService.GetAllModelTypesIds(doc);

            var modelsByTypeId = new Dictionary<ElementId, List<Model_Out>>();
            // The union makes sure a type the sender thinks is associated is still visited when it
            // no longer exists in the document, so it can be reported as missing.
            var allFamilyIds = new HashSet<ElementId>(elementFamilyIds);
            // Only models whose guid equals this document's id are returned, each already linked
            // to its section or product type.
            var associatedModels = getAssociatedModels(arg, doc.Id());
            foreach (var item in associatedModels)
            {
                foreach (var model in item.models)
                {
                    if (model != null)
                    {
                        var modelId = RevitTools.String2ElementId(model.model_id);
                        // A model_id that does not parse gives InvalidElementId and is skipped.
                        if (modelId != ElementId.InvalidElementId)
                        {
                            if (!allFamilyIds.Contains(modelId))
                            {
                                allFamilyIds.Add(modelId);
                            }
                            // One type can carry several models, for example when it is associated
                            // both to a section and to a product type, so models are grouped per
                            // type id.
                            if (modelsByTypeId.ContainsKey(modelId))
                            {
                                modelsByTypeId[modelId].Add(model);
                            }
                            else
                            {
                                modelsByTypeId.Add(modelId, new List<Model_Out>()
                            {
                                model
                            });
                            }
                        }
                    }
                }
            }

            // Maps each material id to every type that uses it, so a material shared by three
            // types lists three elements.
            var usedSharedMaterialIds = new Dictionary<string, List<MaterialElement>>();
            // Keeps the first SectionMaterial seen for each material id; later types using the
            // same material do not replace it.
            var usedMaterialInfo = new Dictionary<string, SectionMaterial>();
            foreach (var elementFamilyId in allFamilyIds)
            {
                try
                {
                    ElementType element = null;
                    // element stays null for ids that came only from the request and are not among
                    // the document's model types.
                    if (elementFamilyIds.Contains(elementFamilyId))
                    {
                        element = doc.GetElement(elementFamilyId) as ElementType;
                    }

                    // model_id, model_name and the material data are read before the null check on
                    // element, so their handling of a null type decides whether such ids get past
                    // this point or land in the catch below.
                    var elementModelId = RevitTools.model_id(element);
                    var elementModelName = RevitTools.model_name(element);
                    // These materials feed both the shared-material maps and the material issue
                    // checks further on.
                    var typeMaterials = RevitMaterialData.getMaterialData(element, ra, ParametersService, ElementService);
                    foreach (var revitMaterial in typeMaterials)
                    {
                        var matElem = new MaterialElement()
                        {
                            model_id = elementModelId,
                            model_name = elementModelName,
                        };
                        // A material already recorded gets this type appended to its list;
                        // otherwise a new list is started.
                        if (usedSharedMaterialIds.ContainsKey(revitMaterial.id))
                        {
                            usedSharedMaterialIds[revitMaterial.id].Add(matElem);
                        }
                        else
                        {
                            usedSharedMaterialIds.Add(revitMaterial.id, new List<MaterialElement>() { matElem });
                        }
                        // Only the first type's SectionMaterial is kept for each material id.
                        if (!usedMaterialInfo.ContainsKey(revitMaterial.id))
                        {
                            usedMaterialInfo.Add(revitMaterial.id, revitMaterial);
                        }
                    }

                    // The state stays empty when element is null, so such ids are treated as
                    // unassociated and without parameters.
                    var currentAssociation = new AssociationState(ra, ParametersService);
                    var elemGarnonexParams = new Dictionary<string, string>();
                    var elemParams = new Dictionary<string, string>();
                    var elemDimensionParams = new Dictionary<string, string>();
                    var elemIsAssociatedInCurrentProject = false;
                    var elemIsAssociatedToDifferentSpecInCurrentProject = false;

                    if (element != null)
                    {
                        currentAssociation.GetCurrent(element);
                        elemGarnonexParams = RevitParameterData.getGarnonexParameterData(element);
                        // Associated in the current project means a non-empty association type
                        // whose project id equals the request's project.
                        elemIsAssociatedInCurrentProject = !string.IsNullOrEmpty(currentAssociation.association_type) &&
                            currentAssociation.project_id == arg.project_id;
                        // This flag checks only the specification, not the project. A type
                        // associated to another specification is left out of the element lists and
                        // element issues, but its materials are still checked.
                        elemIsAssociatedToDifferentSpecInCurrentProject = !string.IsNullOrEmpty(currentAssociation.association_type) &&
                                                                          currentAssociation.spec_id != arg.specification_id;

                        elemParams = RevitParameterData.getParameterData(element, false);
                        elemDimensionParams = RevitParameterData.getDimensionData(element);
                    }

                    // Types without a model from the request get a single null entry. The loop
                    // then still runs once, so an associated type with no model can be reported as
                    // "Model is missing".
                    modelsByTypeId.TryGetValue(elementFamilyId, out var elementModels);
                    if (elementModels == null)
                    {
                        elementModels = new List<Model_Out>();
                    }
                    // Also covers a type id whose model list exists but is empty.
                    if (elementModels.Count == 0)
                    {
                        elementModels.Add(null);
                    }

                    foreach (var associatedModel in elementModels)
                    {
                        // Types tied to another specification get no element issues.
                        if (!elemIsAssociatedToDifferentSpecInCurrentProject)
                        {
                            var elemIssues = createElementIssue(associatedModel, ra, element,
                                elemIsAssociatedInCurrentProject,
                                elemGarnonexParams, elemParams, elemDimensionParams);
                            if (elemIssues.Count > 0)
                            {
                                elementIssues.AddRange(elemIssues);
                            }
                        }

                        // Material issues are checked for every model, even when the element was
                        // skipped above.
                        var matIssues = createMaterialIssues(associatedModel, ra, element, typeMaterials, elemIsAssociatedInCurrentProject);
                        if (matIssues.Count > 0)
                        {
                            materialIssues.AddRange(matIssues);
                        }
                    }

                    // Only types that exist in the document go into the family lists; missing ones
                    // appear only as issues.
                    if (element != null)
                    {
                        var currentFamilyName = element.FamilyName;

                        if (!elemIsAssociatedToDifferentSpecInCurrentProject)
                        {
                            var elementModel = new Model_In()
                            {
                                model_id = elementModelId,
                                model_name = elementModelName,

                                associated_id = currentAssociation.association_id,
                                associated_type = currentAssociation.association_type,
                                garnonexspec_params = elemGarnonexParams,
                                materials = typeMaterials,
                                dimensions = RevitParameterData.getDimensionData(element),
                                properties = elemParams,
                            };
                            // Associated types are grouped by family name separately from
                            // unassociated ones; both lists are keyed by family name.
                            if (elemIsAssociatedInCurrentProject)
                            {
                                AddToFamilyDictionary(currentFamilyName, elementModel, ref associatedElements);
                            }
                            else
                            {
                                AddToFamilyDictionary(currentFamilyName, elementModel, ref unassociatedElements);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // We do not want to stop processing due to some errors, so just let it pass
                }
            }

            // The catch above only skips the failing type id; types processed before or after it
            // still reach these lists.
            var modelTypeElements = new ModelElements()
            {
                associated = convertToFamilyList(associatedElements),
                unassociated = convertToFamilyList(unassociatedElements),
                issues = elementIssues,
            };

            // Each material is put into at most one of the two sets, built from the
            // shared-material map collected above.
            var associatedModelMaterials = new HashSet<MaterialData>();
            var unassociatedModelMaterials = new HashSet<MaterialData>();

            foreach (var usedSharedMaterialId in usedSharedMaterialIds)
            {
                var currentModelMaterialId = usedSharedMaterialId.Key;
                var usedMaterial = usedMaterialInfo[currentModelMaterialId];
                var model = new MaterialData();
                model.model_id = currentModelMaterialId;
                model.model_name = usedMaterial.name;
                model.elements = usedSharedMaterialId.Value;
                model.garnonexspec_params = usedMaterial.garnonexspec_properties;

                var isDiffAssociated = false;
                // Materials tied to another specification are dropped from both lists; a material
                // with any GarnonexSpec value counts as associated.
                if (model.garnonexspec_params.TryGetValue("GarnonexSpecSpecificationID", out var associatedSpecId) &&
                                !string.IsNullOrEmpty(associatedSpecId) &&
                                associatedSpecId != arg.specification_id)
                {
                    isDiffAssociated = true;
                }
                if (!isDiffAssociated)
                {
                    // For example, a material whose only spec value is a section id and whose
                    // specification id is empty counts as associated. A material with no spec
                    // values at all counts as unassociated.
                    if (model.garnonexspec_params.Count > 0) // anything should be associated
                    {
                        associatedModelMaterials.Add(model);
                    }
                    else
                    {
                        unassociatedModelMaterials.Add(model);
                    }
                }
            }

            var modelMaterials = new ModelMaterials()
            {
                associated = associatedModelMaterials.ToList(),
                unassociated = unassociatedModelMaterials.ToList(),
                issues = materialIssues,
            };

            return new In_GetModel()
            {
                elements = modelTypeElements,
                materials = modelMaterials,
            };
        }

        /// <summary>
        /// One FamilyData per family name, with its types in the order they were added to the
        /// dictionary.
        /// </summary>
        private List<FamilyData> convertToFamilyList(Dictionary<string, List<Model_In>> familyDictionary)
        {
            var list = new List<FamilyData>();
            foreach (var family in familyDictionary)
            {
                list.Add(new FamilyData()
                {
                    family = family.Key,
                    types = family.Value
                });
            }
            return list;
        }

        /// <summary>
        /// Appends to the family's list, starting a new list the first time a family name is seen.
        /// </summary>
        private void AddToFamilyDictionary(string elemFamilyName, Model_In elementModel, ref Dictionary<string, List<Model_In>> familyDictionary)
        {
            if (familyDictionary.ContainsKey(elemFamilyName))
            {
                familyDictionary[elemFamilyName].Add(elementModel);
            }
            else
            {
                familyDictionary.Add(elemFamilyName, new List<Model_In>() { elementModel });
            }
        }

        /// <summary>
        /// Compares one type with one model from the request and returns zero or more issues. Type
        /// 2 is used for a missing model or element, and type 1 for values that differ. Each kind
        /// of check adds at most one issue, so an existing type can get up to four.
        /// </summary>
        private List<ModelIssue> createElementIssue(Model_Out model, RevitAccess ra, ElementType element, bool elemIsAssociatedInCurrentProject, Dictionary<string, string> elemGarnonexParams, Dictionary<string, string> elemParams, Dictionary<string, string> elemDimensionParams)
        {
            var result = new List<ModelIssue>();

            // The section's association type is used when present; otherwise the product type's is
            // used.
            var associationType = model?.section?.association_type ?? model?.product_type?.association_type;
            if (associationType == null || !associationType.Contains("element"))
            {
                // When the model does not cover the element, the only possible issue is an
                // associated type with no model from the sender. A type that is not associated, or
                // a model of another kind, yields nothing.
                if (model == null && element != null && elemIsAssociatedInCurrentProject)
                {
                    result.Add(new ModelIssue()
                    {
                        type = 2,
                        reason = "Model is missing",
                        model_name = element.model_name(),
                        model_id = element.model_id(),
                        garnonexspec_params = elemGarnonexParams,
                        properties = elemParams,
                    });
                }
                return result;
            }

            // Pass 0 checks the section's expected spec values and pass 1 the product type's; each
            // pass adds at most one issue.
            const int passCount = 2;
            if (element != null)
            {
                // With both a section and a product type present, each can report its own
                // mismatch.
                for (int pass = 0; pass < passCount; pass++)
                {
                    Dictionary<string, string> modelCurrentGarnonexSpecParams;
                    if (pass == 0)
                    {
                        modelCurrentGarnonexSpecParams = model?.section?.current_garnonexspec;
                    }
                    else
                    {
                        modelCurrentGarnonexSpecParams = model?.product_type?.current_garnonexspec;
                    }

                    //garnonexspec parameters are different  (spec, section, case) 
                    if (modelCurrentGarnonexSpecParams != null && modelCurrentGarnonexSpecParams.Count > 0)
                    {
                        foreach (var asp in modelCurrentGarnonexSpecParams)
                        {
                            // A key counts as matching when the type has it with the same value.
                            // The two schedule keys also match when both sides are equal after
                            // Schedule.SortedIdsOrTitles. A key the type lacks is a mismatch.
                            if (!(elemGarnonexParams.ContainsKey(asp.Key) &&
                                (elemGarnonexParams[asp.Key] == asp.Value ||
                                    ((asp.Key == "GarnonexSpecScheduleID" || asp.Key == "GarnonexSpecScheduleName")
                                    && Schedule.SortedIdsOrTitles(elemGarnonexParams[asp.Key]) == Schedule.SortedIdsOrTitles(asp.Value))
                                                                          )))
                            {
                                result.Add(new ModelIssue()
                                {
                                    type = 1,
                                    reason = "Parameters don't match",
                                    model_name = element.model_name(),
                                    model_id = element.model_id(),
                                    garnonexspec_params = elemGarnonexParams,
                                    properties = elemParams,
                                });
                                // The first mismatch in a pass is enough; further keys in the same
                                // pass are not checked.
                                break;
                            }
                        }
                    }
                }
                //element parameters are changed
                if (model?.properties != null && model.properties.Count > 0)
                {
                    // Only the type's own properties are walked. A property missing from the model
                    // or holding another value is a change, but a property the model has and the
                    // type lacks is not noticed.
                    foreach (var pair in elemParams)
                    {
                        if (!(model.properties.ContainsKey(pair.Key) && model.properties[pair.Key] == pair.Value))
                        {
                            result.Add(new ModelIssue()
                            {
                                type = 1,
                                reason = "Details are changed",
                                model_name = element.model_name(),
                                model_id = element.model_id(),
                                garnonexspec_params = elemGarnonexParams,
                                properties = elemParams,
                            });
                            break;
                        }
                    }
                }
                //element dimension parameters are changed
                if (model?.dimensions != null && model.dimensions.Count > 0)
                {
                    foreach (var pair in elemDimensionParams)
                    {
                        // The same one-sided comparison as for properties, applied to dimensions;
                        // it adds an issue with the same reason text.
                        if (!(model.dimensions.ContainsKey(pair.Key) && model.dimensions[pair.Key] == pair.Value))
                        {
                            result.Add(new ModelIssue()
                            {
                                type = 1,
                                reason = "Details are changed",
                                model_name = element.model_name(),
                                model_id = element.model_id(),
                                garnonexspec_params = elemGarnonexParams,
                                properties = elemParams,
                            });
                            break;
                        }
                    }
                }
            }
            else if (model != null)
            {
                // A model expecting this element, with no such type in the document, is reported
                // using the model's own stored names and parameters.
                result.Add(new ModelIssue()
                {
                    type = 2,
                    reason = "Element is missing",
                    model_name = model.model_name,
                    model_id = model.model_id,
                    garnonexspec_params = model.properties_garnonexspec,
                    properties = model.properties,
                });
            }
            return result;
        }

        /// <summary>
        /// Compares the materials a model expects with the materials the type uses now, but only
        /// for models whose association type covers materials.
        /// </summary>
        private List<ModelIssue> createMaterialIssues(Model_Out model, RevitAccess ra, ElementType element, List<SectionMaterial> elementMaterials, bool elemIsAssociatedInCurrentProject)
        {
            var result = new List<ModelIssue>();

            // Models of other association types, and the null placeholder model, produce no
            // material issues.
            var associationType = model?.section?.association_type ?? model?.product_type?.association_type;
            if (associationType == null || !associationType.Contains("material"))
            {
                return result;
            }
            // A non-null association type here implies a non-null model, so model.materials is
            // read without a check.
            if (element == null)
            {
                //materials are not present in the project
                foreach (var material in model.materials)
                {
                    result.Add(new ModelIssue()
                    {
                        type = 2,
                        reason = "Object is missing",
                        model_name = material.name,
                        model_id = material.id,
                        garnonexspec_params = model.properties_garnonexspec,
                    });
                }
                return result;
            }
            if (model != null)
            {
                // Materials the type uses but the model does not list are not reported.
                foreach (var modelMat in model.materials)
                {
                    // Materials are matched by id only, so a renamed material is still found and
                    // reported below as changed.
                    var elemMat = elementMaterials.Find(x => x.id == modelMat.id);
                    //material is not used in the element/project
                    if (elemMat == null)
                    {
                        result.Add(new ModelIssue()
                        {
                            type = 2,
                            reason = "Object is missing",
                            model_name = modelMat.name,
                            model_id = modelMat.id,
                            garnonexspec_params = model.properties_garnonexspec,
                        });
                    }
                    else
                    {
                        // The same two passes and matching rule as in the element check, applied
                        // to the material's spec values.
                        const int passCount = 2;
                        for (int pass = 0; pass < passCount; pass++)
                        {
                            Dictionary<string, string> modelCurrentGarnonexSpecParams;
                            if (pass == 0)
                            {
                                modelCurrentGarnonexSpecParams = model?.section?.current_garnonexspec;
                            }
                            else
                            {
                                modelCurrentGarnonexSpecParams = model?.product_type?.current_garnonexspec;
                            }

                            //garnonexspec parameters are different (spec, section, case) 
                            if (modelCurrentGarnonexSpecParams != null && modelCurrentGarnonexSpecParams.Count > 0)
                            {
                                foreach (var asp in modelCurrentGarnonexSpecParams)
                                {
                                    // A spec key the material lacks, or one whose value differs
                                    // outside the schedule normalisation, produces one "Parameters
                                    // don't match" issue per pass.
                                    if (!(elemMat.garnonexspec_properties.ContainsKey(asp.Key) &&
                                        (elemMat.garnonexspec_properties[asp.Key] == asp.Value ||
                                            ((asp.Key == "GarnonexSpecScheduleID" || asp.Key == "GarnonexSpecScheduleName")
                                            && Schedule.SortedIdsOrTitles(elemMat.garnonexspec_properties[asp.Key]) == Schedule.SortedIdsOrTitles(asp.Value))
                                             )))
                                    {
                                        result.Add(new ModelIssue()
                                        {
                                            type = 1,
                                            reason = "Parameters don't match",
                                            model_name = elemMat.name,
                                            model_id = modelMat.id,
                                            garnonexspec_params = elemMat.garnonexspec_properties,
                                        });
                                        break;
                                    }
                                }
                            }
                        }
                        //material object data is different (name)
                        if (elemMat.name != modelMat.name)
                        {
                            // A name change is reported independently, so one material can produce
                            // up to three issues.
                            result.Add(new ModelIssue()
                            {
                                type = 1,
                                reason = "Details are changed",
                                model_name = elemMat.name,
                                model_id = modelMat.id,
                                garnonexspec_params = elemMat.garnonexspec_properties,
                            });
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Get all associated models in document
        /// </summary>
        private List<AssociatedModel> getAssociatedModels(Out_GetModel arg, string rvtDocGuid)
        {
            // Sections are collected first and product types second, so a document's section
            // models come before its product type models in the result.
            var localAssoc = new List<AssociatedModel>();
            if (arg.sections != null)
            {
                foreach (var section in arg.sections)
                {
                    if (!string.IsNullOrEmpty(section?.id))
                    {
                        // Current spec values are filled for every section with an id, even one
                        // that has no model for this document.
                        section.FillCurrentGarnonexSpec();
                        foreach (var model in section.associated_models)
                        {
                            if (model?.guid == rvtDocGuid)
                            {
                                model.section = section;
                                localAssoc.Add(model);
                            }
                        }
                    }
                }
            }
            if (arg.product_types != null)
            {
                foreach (var productType in arg.product_types)
                {
                    if (!string.IsNullOrEmpty(productType?.product_type_id))
                    {
                        foreach (var model in productType.associated_models)
                        {
                            if (model?.guid == rvtDocGuid)
                            {
                                // Product types are filled at most once, and only when one of
                                // their models belongs to this document.
                                if (productType.current_garnonexspec == null)
                                {
                                    productType.FillCurrentGarnonexSpec();
                                }
                                model.product_type = productType;
                                localAssoc.Add(model);
                            }
                        }
                    }
                }
            }

            // Reshapes each collected model so the comparisons can read the association type from
            // its section or product type.
            foreach (var item in localAssoc)
            {
                if (item?.models != null)
                {
                    foreach (var model in item.models)
                    {
                        if (model != null)
                        {
                            // bimtag compatibility
                            if (model.properties_garnonexspec == null || model.properties_garnonexspec.Count == 0)
                            {
                                // Models that arrive with no separate spec dictionary have their
                                // properties split by key prefix, with values trimmed. For
                                // example, {"GarnonexSpecSectionID": " 12 ", "Width": "300"}
                                // becomes spec values {"GarnonexSpecSectionID": "12"} and
                                // properties {"Width": "300"}.
                                var modelPropSecondary = model.properties;
                                model.properties_garnonexspec = new Dictionary<string, string>();
                                model.properties = new Dictionary<string, string>();
                                foreach (var pair in modelPropSecondary)
                                {
                                    if (pair.Key.StartsWith("GarnonexSpec"))
                                    {
                                        // The indexer assignment means a later duplicate key,
                                        // after trimming, overwrites an earlier one instead of
                                        // throwing.
                                        model.properties_garnonexspec[pair.Key] = pair.Value?.Trim();
                                    }
                                    else
                                    {
                                        model.properties[pair.Key] = pair.Value?.Trim();
                                    }
                                }
                            }

                            // Each model is linked to the section or product type it was collected
                            // under, so the issue checks can reach the expected spec values.
                            model.section = item.section;
                            if (model.section != null)
                            {
                                model.section.association_type = model.association_type;
                            }
                            model.product_type = item.product_type;
                            if (model.product_type != null)
                            {
                                model.product_type.association_type = model.association_type;
                            }
                            // The model's own association type is cleared once it has been copied,
                            // so later code reads it only through the section or product type.
                            model.association_type = null;
                        }
                    }
                }
            }
            // Models from other documents never reach this list, so GetModel compares only against
            // this document's associations.
            return localAssoc;

        }
    }
}
