/*
 * Reads chosen parameter values from a Revit element into a map keyed by the caller's own property
 * names.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using selraDex.Plugin.Garnonex.Base.Models.Association;

namespace selraDex.Plugin.Garnonex.Base.Extensions
{
    public static class GarnonexElementExtensions
    {
        public static Dictionary<string, string> ExtractParams(this Element e, string? classificationPrefix, IEnumerable<string> paramNames)
        {
            // Maps each resolved parameter name back to the name the caller passed; two names that
            // resolve to the same parameter name make ToDictionary throw.
            var searchParams = paramNames.ToDictionary(name => QuavovexTypeProperty.GetParameterName(name, classificationPrefix));

            var paramsForElement = e.Parameters.Cast<Parameter>().Where(p => p.Definition is not null).ToList();

            // "_mtrl" is removed anywhere in the name, so with prefix "Cls" the parameter
            // "ClsTitle_mtrl" matches "ClsTitle" and is stored under "QUAVOVEXGarnonexTitle"; when
            // names collide, only the first parameter's value is kept.
            var result = paramsForElement.GroupBy(p => p.Definition.Name.Replace("_mtrl", ""))
                .Where(g => searchParams.Keys.Contains(g.Key))
                .ToDictionary(p => searchParams[p.Key], p => p.First().AsString());
            return result;
        }
    }
}
