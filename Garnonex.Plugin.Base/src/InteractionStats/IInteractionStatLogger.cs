/*
 * Contract for recording one user interaction event.
 */
namespace Garnonex.Plugin.Base.InteractionStats
{
    public interface IInteractionStatLogger
    {
        void LogEvent(InteractionEvent stat);
    }
}
