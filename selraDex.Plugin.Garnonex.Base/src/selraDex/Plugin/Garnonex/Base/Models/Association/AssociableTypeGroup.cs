/*
 * Pairs a name with an array of associable types; ObjectForTransfer maps each item to its own
 * transfer object and throws if Items is null.
 */
using Garnonex.Plugin.Base.Panels.State;
using System.Linq;

namespace selraDex.Plugin.Garnonex.Base.Models.Association
{
    public class AssociableTypeGroup : IScriptingDto
    {
        public string Name { get; set; }
        public AssociableType[] Items { get; set; }

        public object ObjectForTransfer()
        {
            return new
            {
                name = Name,
                items = Items.Select(i => i.ObjectForTransfer())
            };
        }
    }
}
