using Autodesk.Revit.UI;

namespace Garnonex.Plugin.Base.ExternalEvents
{
    /// <summary>
    /// A handler and the external event that runs it.
    /// </summary>
    public class ExternalEventContext<T> where T : IExternalEventHandler
    {
        public ExternalEventContext(T handler)
        {
            Handler = handler;
            Event = ExternalEvent.Create(handler);
        }

        public T Handler { get; }

        public ExternalEvent Event { get; }
    }
}
