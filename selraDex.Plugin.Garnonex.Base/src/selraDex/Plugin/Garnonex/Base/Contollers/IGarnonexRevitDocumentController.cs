namespace selraDex.Plugin.Garnonex.Base.Contollers
{
    /// <summary>
    /// Follows Revit's document and selection events for the web panel.
    /// </summary>
    public interface IGarnonexRevitDocumentController
    {
    }
}
