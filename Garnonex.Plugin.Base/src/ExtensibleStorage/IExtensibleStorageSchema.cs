/*
 * Describes a Revit extensible-storage schema by its GUID and builds it for a document.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Garnonex.Plugin.Base.ExtensibleStorage
{
    public interface IExtensibleStorageSchema
    {
        Guid Id { get; }

        Schema Create(Document doc);
    }
}
