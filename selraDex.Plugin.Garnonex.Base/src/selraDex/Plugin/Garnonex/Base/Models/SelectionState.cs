/*
 * Wraps the currently selected associable type for transfer; with no type set, the "type" field is
 * null.
 */
using Garnonex.Plugin.Base.Panels.State;
using selraDex.Plugin.Garnonex.Base.Models.Association;

namespace selraDex.Plugin.Garnonex.Base.Models
{
    public class SelectionState : IScriptingDto
    {
        public AssociableType? Type { get; set; }

        public object ObjectForTransfer()
        {
            return new
            {
                type = this.Type?.ObjectForTransfer(),
            };
        }
    }
}
