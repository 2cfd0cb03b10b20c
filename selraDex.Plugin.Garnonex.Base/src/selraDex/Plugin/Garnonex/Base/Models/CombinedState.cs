/*
 * Bundles app, document and selection state into one transfer object; any part may be null and
 * then becomes a null field instead of throwing.
 */
using Garnonex.Plugin.Base.Panels.State;

namespace selraDex.Plugin.Garnonex.Base.Models
{
    public class CombinedState : IScriptingDto
    {
        public AppState? AppState { get; set; }
        public DocumentState? DocumentState { get; set; }
        public SelectionState? SelectionState { get; set; }

        public object ObjectForTransfer()
        {
            return new
            {
                appState = this.AppState?.ObjectForTransfer(),
                documentState = this.DocumentState?.ObjectForTransfer(),
                selectionState = this.SelectionState?.ObjectForTransfer(),
            };
        }
    }
}
