/*
 * Turns a Revit element type or a material into a flat record of id, title, subtitle and category,
 * optionally with parameter values read through ExtractParams. ObjectForTransfer projects the
 * record into an anonymous object with lowercase keys, nesting the subgroup's own transfer object.
 */
using Garnonex.Plugin.Base.Panels.State;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using selraDex.Plugin.Garnonex.Base.Extensions;

namespace selraDex.Plugin.Garnonex.Base.Models.Association
{
    public class AssociableType : IScriptingDto
    {
        public string Id { get; }
        public string Title { get; }
        public string Subtitle { get; }
        public string Category { get; }
        /// <summary>
        /// Stays null unless a parameter name list was passed to a constructor; the setter lets
        /// callers replace it afterwards.
        /// </summary>
        public Dictionary<string, string>? Properties { get; set; }

        public AssociableTypeGroup? SubGroup { get; }

        public AssociableType(ElementType element, AssociableTypeGroup? subGroup = null, string? classificationPrefix = null, IEnumerable<string>? paramNames = null)
        {
            // A null element leaves every property null, including Id.
            if (element != null)
            {
                Id = element.Id.ToString();
                Title = element.FamilyName;
                Subtitle = element.Name;
                Category = element.Category?.Name;
                SubGroup = subGroup;

                if (paramNames is not null)
                {
                    this.Properties = element.ExtractParams(classificationPrefix, paramNames);
                }

            }
        }

        /// <summary>
        /// Materials have no family or subgroup, so Title holds the material name and Subtitle is
        /// empty; unlike the other constructor, a null material throws when Id is read.
        /// </summary>
        public AssociableType(Material material, string? classificationPrefix = null, IEnumerable<string>? paramNames = null)
        {
            Id = material.Id.ToString();
            Title = material.Name;
            Category = material.Category?.Name;
            Subtitle = "";

            if (paramNames is not null)
            {
                this.Properties = material.ExtractParams(classificationPrefix, paramNames);
            }
        }

        public override string ToString()
        {
            return $"{Title} {Subtitle}";
        }

        public object ObjectForTransfer()
        {
            return new
            {
                id = Id,
                title = Title,
                subtitle = Subtitle,
                category = Category,
                subGroup = SubGroup?.ObjectForTransfer(),
                properties = Properties
            };
        }
    }

}
