/*
 * Gives scripting subclasses helpers that convert DTOs to JSON through their ObjectForTransfer
 * form and parse JSON back into objects. The Serialize overloads go through SerializerWrapper,
 * while the Chorus variants call JsonConvert directly with its default settings.
 */
#region Usings

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Garnonex.Plugin.Base.Application.Helpers;
using Garnonex.Plugin.Base.Panels.State;
using Newtonsoft.Json;

#endregion

namespace Garnonex.Plugin.Base.Scripting;

public abstract class ScriptingObjectBase
{
    protected string Serialize(object obj)
    {
        return new SerializerWrapper().Serialize(obj);
    }
    /// <summary>
    /// Calls with a list or array pick this overload over the IEnumerable one because it is more
    /// specific; both produce the same output.
    /// </summary>
    protected string Serialize(ICollection<IScriptingDto> objs)
    {
        return new SerializerWrapper().Serialize(objs.Select(o => o.ObjectForTransfer()));
    }

    protected string Serialize(IEnumerable<IScriptingDto> objs)
    {
        return new SerializerWrapper().Serialize(objs.Select(o => o.ObjectForTransfer()));
    }

    protected string Serialize(IScriptingDto obj)
    {
        return new SerializerWrapper().Serialize(obj.ObjectForTransfer());
    }

    /// <summary>
    /// Uses JsonConvert's default settings rather than SerializerWrapper, so the output can differ
    /// from Serialize for the same object.
    /// </summary>
    protected string SerializeForChorus(IScriptingDto obj)
    {
        return JsonConvert.SerializeObject(obj.ObjectForTransfer());
    }


    protected string SerializeForChorus(IEnumerable<IScriptingDto> objs)
    {
        return JsonConvert.SerializeObject(objs.Select(o => o.ObjectForTransfer()));
    }

    /// <summary>
    /// JsonConvert throws on malformed JSON, and a literal "null" payload gives default(T).
    /// </summary>
    protected T Deserialize<T>(string jsonPayload)
    {
        return JsonConvert.DeserializeObject<T>(jsonPayload);
    }
}
