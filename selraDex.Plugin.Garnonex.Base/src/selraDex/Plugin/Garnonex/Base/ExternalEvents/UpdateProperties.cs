/*
 * Applies queued property updates to Revit elements as an external event. SetUpdates stores a
 * classification prefix and a map from element id strings to property lists; Execute, run by
 * Revit, then writes each property through IParametersService inside one transaction and asks the
 * dockable panel to redraw. Materials are written to "_mtrl" parameters bound as instance, and
 * other elements to type-bound parameters.
 */
using Garnonex.Plugin.Base;
using Garnonex.Plugin.Base.Interfaces;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using selraDex.Plugin.Garnonex.Base.Models.Association;
using selraDex.Plugin.Garnonex.Base.UI;

namespace selraDex.Plugin.Garnonex.Base.ExternalEvents
{
    public class UpdateProperties : IExternalEventHandler
    {
        private readonly IParametersService _parameterService;
        private string _classificationPrefix;
        private Dictionary<string, List<QuavovexTypeProperty>> _updates;


        public UpdateProperties(IParametersService parameterService)
        {
            _parameterService = parameterService;
        }

        public void Execute(UIApplication app)
        {
            if (this._updates == null)
                throw new InvalidOperationException("SetUpdates() must be invoked before executing this event");

            var document = app.ActiveUIDocument.Document;

            // All writes share one transaction; if Update throws, the block exits before Commit
            // and the transaction is disposed uncommitted.
            using (var tx = new Transaction(document, "Update QUAVOVEXGarnonex Association"))
            {
                tx.Start();
                this.Update(document);
                tx.Commit();
            }

            // The redraw runs only after the commit, and is skipped when no callback is
            // registered.
            NimbusDockablePanelService.Redraw?.Invoke();
        }

        public string GetName()
        {
            return "UpdateProperties";
        }

        public void SetUpdates(string classificationPrefix, Dictionary<string, List<QuavovexTypeProperty>> updates)
        {
            _classificationPrefix = classificationPrefix;
            _updates = updates;
        }

        private void Update(Document document)
        {
            foreach (var elementId in this._updates.Keys)
            {
                // Keys must parse as integers, since Convert.ToInt64 throws on other text; ids
                // with no element in the document are skipped.
                var element = document.GetElement(new(Convert.ToInt64(elementId)));

                if (element is not null)
                {
                    var parameterSuffix = GetParameterSuffix(element);
                    var bindType = GetBindType(element);

                    foreach (var update in this._updates[elementId])
                    {
                        // With prefix "Cls", an update named "QUAVOVEXGarnonexCode" on a material
                        // targets "ClsCode_mtrl"; other names pass through unchanged before the
                        // suffix is added.
                        var name = QuavovexTypeProperty.GetParameterName(update.Name, this._classificationPrefix) + parameterSuffix;
                        //Get a ParameterInfo object for the update being made
                        var parameterInfo = this._parameterService.GetParameterInfo(name, update.Value, bindType, true);
                        //Sets the parameter on the target element
                        this._parameterService.SetParameter(document, element, parameterInfo, false, false);
                    }
                }
            }
        }

        private static string GetParameterSuffix(Element element)
        {
            return element is Material ? "_mtrl" : "";
        }

        private static string GetBindType(Element element)
        {
            return element is Material ? "Instance" : "Type";
        }
    }
}
