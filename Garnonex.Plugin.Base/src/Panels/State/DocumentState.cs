namespace Garnonex.Plugin.Base.Panels.State
{
    /// <summary>
    /// The active document as the web panel sees it: its reference (the document guid), title and
    /// a warning when the document can't be used.
    /// </summary>
    public class DocumentState : IScriptingDto
    {
        public DocumentState()
        {
        }

        public DocumentState(string documentRef, string title, string warning)
        {
            DocumentRef = documentRef;
            Title = title;
            Warning = warning;
        }

        public string DocumentRef { get; }

        public string Title { get; }

        public string Warning { get; }

        public bool HasValidRef()
        {
            return !string.IsNullOrEmpty(DocumentRef);
        }

        public object ObjectForTransfer()
        {
            return new
            {
                documentRef = DocumentRef,
                title = Title,
                warning = Warning
            };
        }

        public override bool Equals(object obj)
        {
            return obj is DocumentState other && other.DocumentRef == DocumentRef && other.Title == Title && other.Warning == Warning;
        }

        public override int GetHashCode()
        {
            return (DocumentRef, Title, Warning).GetHashCode();
        }
    }
}
