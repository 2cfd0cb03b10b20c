/*
 * Contract for a debug console bound to ConsoleContent that writes messages and reports errors.
 */
using selraDex.Plugin.Garnonex.Base.UI;

namespace selraDex.Plugin.Garnonex.Base.Service
{
    public interface IDebugConsoleService
    {
        void Initialise(ConsoleContent cc);
        void Write(string message, bool insertSeparator = true);
        void ReportError(string message);
    }
}
