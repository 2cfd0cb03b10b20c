using Garnonex.Plugin.Base.Panels.State;
using selraDex.Plugin.Garnonex.Base.Models;

namespace Garnonex.Plugin.Base.Panels.State
{
    /// <summary>
    /// Represents the global UI state provider that handles the application state,
    /// document state and selection state. 
    /// </summary>
    public class GarnonexStateProvider
    {
        /// <summary>
        /// Gets the application state from the global state.
        /// </summary>
        public AppState AppState { get; }

        /// <summary>
        /// Gets or sets the document state.
        /// </summary>
        public DocumentState DocumentState { get; set; }

        /// <summary>
        /// Gets or sets the selection state.
        /// </summary>
        public SelectionState SelectionState { get; set; }

        /// <summary>
        /// Initializes a new instance of the GarnonexStateProvider class.
        /// </summary>
        /// <param name="appState">The application state object.</param>
        public GarnonexStateProvider(
            AppState appState)
        {
            // AppState is supplied from outside and cannot be replaced after construction.
            AppState = appState;
            // Document and selection state start fresh for each provider and may be swapped later
            // through their setters.
            DocumentState = new();
            SelectionState = new();
        }

        /// <summary>
        /// Queries and returns the combined UI states.
        /// </summary>
        public CombinedState GetAllState()
        {
            // The result holds the same object references, not copies, so changes made through it
            // reach this provider's state.
            return new CombinedState
            { 
                AppState = AppState, 
                DocumentState = DocumentState,
                SelectionState = SelectionState,
            };
        }
    }
}
