// The Revit stand-in: the application, its creation helpers, its events and the command attributes.
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        public Application(string versionNumber = "2025") { VersionNumber = versionNumber; }

        public string VersionNumber { get; }
        public string SharedParametersFilename { get; set; } = "";
        public List<Document> Documents { get; } = new List<Document>();
        public Autodesk.Revit.Creation.Application Create { get; } = new Autodesk.Revit.Creation.Application();

        /// <summary>Opens the file named by SharedParametersFilename; null when it can't be read.</summary>
        public DefinitionFile OpenSharedParameterFile()
        {
            if (string.IsNullOrEmpty(SharedParametersFilename) || !File.Exists(SharedParametersFilename)) return null;
            return DefinitionFile.Parse(SharedParametersFilename, File.ReadAllLines(SharedParametersFilename));
        }
    }

    /// <summary>The application as an add-in sees it at start-up. The host raises its events through the Raise methods.</summary>
    public class ControlledApplication
    {
        public ControlledApplication(Application application) { Application = application; }

        public Application Application { get; }
        public string VersionNumber => Application.VersionNumber;

        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;
        public event EventHandler<DocumentCreatedEventArgs> DocumentCreated;
        public event EventHandler<DocumentSavedEventArgs> DocumentSaved;
        public event EventHandler<DocumentSavedAsEventArgs> DocumentSavedAs;
        public event EventHandler<DocumentSynchronizedWithCentralEventArgs> DocumentSynchronizedWithCentral;

        public void RaiseDocumentOpened(Document document) => DocumentOpened?.Invoke(this, new DocumentOpenedEventArgs(document));
        public void RaiseDocumentCreated(Document document) => DocumentCreated?.Invoke(this, new DocumentCreatedEventArgs(document));
        public void RaiseDocumentSaved(Document document, RevitAPIEventStatus status = RevitAPIEventStatus.Succeeded) => DocumentSaved?.Invoke(this, new DocumentSavedEventArgs(document, status));
        public void RaiseDocumentSavedAs(Document document, RevitAPIEventStatus status = RevitAPIEventStatus.Succeeded) => DocumentSavedAs?.Invoke(this, new DocumentSavedAsEventArgs(document, status));
        public void RaiseDocumentSynchronizedWithCentral(Document document, RevitAPIEventStatus status = RevitAPIEventStatus.Succeeded) => DocumentSynchronizedWithCentral?.Invoke(this, new DocumentSynchronizedWithCentralEventArgs(document, status));
    }
}

namespace Autodesk.Revit.Creation
{
    public class Application
    {
        public CategorySet NewCategorySet() => new CategorySet();
        public TypeBinding NewTypeBinding(CategorySet categorySet) => new TypeBinding(categorySet);
        public InstanceBinding NewInstanceBinding(CategorySet categorySet) => new InstanceBinding(categorySet);
    }
}

namespace Autodesk.Revit.DB.Events
{
    public enum RevitAPIEventStatus { Cancelled = -1, Succeeded = 0, Failed = 1 }

    public abstract class DocumentEventArgs : EventArgs
    {
        protected DocumentEventArgs(Document document, RevitAPIEventStatus status = RevitAPIEventStatus.Succeeded)
        {
            Document = document;
            Status = status;
        }

        public Document Document { get; }
        /// <summary>Whether the operation that raised a post event succeeded.</summary>
        public RevitAPIEventStatus Status { get; }
    }

    public class DocumentOpenedEventArgs : DocumentEventArgs { public DocumentOpenedEventArgs(Document document) : base(document) { } }
    public class DocumentCreatedEventArgs : DocumentEventArgs { public DocumentCreatedEventArgs(Document document) : base(document) { } }
    public class DocumentSavedEventArgs : DocumentEventArgs { public DocumentSavedEventArgs(Document document, RevitAPIEventStatus status) : base(document, status) { } }
    public class DocumentSavedAsEventArgs : DocumentEventArgs { public DocumentSavedAsEventArgs(Document document, RevitAPIEventStatus status) : base(document, status) { } }
    public class DocumentSynchronizedWithCentralEventArgs : DocumentEventArgs { public DocumentSynchronizedWithCentralEventArgs(Document document, RevitAPIEventStatus status) : base(document, status) { } }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual, ReadOnly }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }

        public TransactionMode Mode { get; }
    }
}
