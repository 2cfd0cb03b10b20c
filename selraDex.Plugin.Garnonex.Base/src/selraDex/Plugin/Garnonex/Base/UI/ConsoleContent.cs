using System.Collections.ObjectModel;

namespace selraDex.Plugin.Garnonex.Base.UI
{
    /// <summary>
    /// The lines of the panel's debug console; its view scrolls when asked.
    /// </summary>
    public class ConsoleContent
    {
        public ObservableCollection<string> ConsoleOutput { get; } = new ObservableCollection<string>();

        public event Action ScrollRequested;

        public void ScrollToBottom()
        {
            ScrollRequested?.Invoke();
        }
    }
}
