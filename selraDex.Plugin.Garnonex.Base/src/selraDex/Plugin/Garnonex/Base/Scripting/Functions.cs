/*
 * Declares delegate signatures for state queries, type listings, selection and property updates,
 * plus a handler for outbound JSON events.
 */
using Garnonex.Plugin.Garnonex.Base.Scripting;
using Microsoft.Web.WebView2.Wpf;
using selraDex.Plugin.Garnonex.Base.Models;
using selraDex.Plugin.Garnonex.Base.Models.Association;

namespace selraDex.Plugin.Garnonex.Base.Scripting
{
    public delegate CombinedState GetAllState();
    public delegate ICollection<AssociableType> GetAllTypesInDocument();
    public delegate ICollection<AssociableType> GetAllTypesInDocumentWithParams(string classificationPrefix, string[] paramNames);
    public delegate void SelectInstancesOfTypes(string typeReference);
    /// <summary>
    /// Unlike the UpdateProperties handler class, this signature also carries a document id.
    /// </summary>
    public delegate void UpdateProperties(string documentId, string classificationPrefix, Dictionary<string, List<QuavovexTypeProperty>> updates);

    public delegate void ProcessOutboundEvent(JsonEvent ev);

}
