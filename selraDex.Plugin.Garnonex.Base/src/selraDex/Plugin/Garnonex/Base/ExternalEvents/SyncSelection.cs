using Garnonex.Plugin.Base.Interfaces;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace selraDex.Plugin.Garnonex.Base.ExternalEvents
{
    /// <summary>
    /// Selects, in the active document, every placed instance of one type.
    /// </summary>
    public class SyncSelection : IExternalEventHandler
    {
        private long _typeId;
        private IElementService _elementService;

        public void Initialise(long typeId, IElementService elementService)
        {
            _typeId = typeId;
            _elementService = elementService;
        }

        public void Execute(UIApplication app)
        {
            var uiDocument = app.ActiveUIDocument;
            var type = _elementService.GetElementById(uiDocument.Document, new ElementId(_typeId));
            if (type == null)
                return;

            var instanceIds = new FilteredElementCollector(uiDocument.Document)
                .WhereElementIsNotElementType()
                .Where(e => e.GetTypeId() == type.Id)
                .Select(e => e.Id)
                .ToList();
            uiDocument.Selection.SetElementIds(instanceIds);
        }

        public string GetName()
        {
            return "SyncSelection";
        }
    }
}
