/*
 * Appends messages to the console view supplied by Initialise and scrolls it to the bottom; until
 * Initialise runs, every write is dropped. Error reports take the same path, always with a
 * separator line first.
 */
using selraDex.Plugin.Garnonex.Base.UI;

namespace selraDex.Plugin.Garnonex.Base.Service
{
    public class DebugConsoleService : IDebugConsoleService
    {
        private ConsoleContent _cc;

        public void Initialise(ConsoleContent cc)
        {
            _cc = cc;
        }

        public void Write(string message, bool insertSeparator)
        {
            if (_cc != null)
            {
                _cc.ConsoleOutput.Add((insertSeparator ? "------------------------------------\n" : "") + message);
                _cc.ScrollToBottom();
            }
        }
        
        public void ReportError(string message)
        {
            this.Write(message, true);
        }
    }
}
