namespace selraDex.Plugin.Garnonex.Base.Controllers
{
    /// <summary>
    /// Follows Revit's document and selection events for the web panel.
    /// </summary>
    public interface IGarnonexRevitDocumentController
    {
    }
}
