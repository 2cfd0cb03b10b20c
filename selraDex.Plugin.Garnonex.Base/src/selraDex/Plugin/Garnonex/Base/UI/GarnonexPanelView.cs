using System.Windows;
using System.Windows.Controls;
using Microsoft.Web.WebView2.Wpf;

namespace selraDex.Plugin.Garnonex.Base.UI
{
    /// <summary>
    /// The dockable panel's content: the web page, the warning shown while the active document
    /// can't be used, and the debug console.
    /// </summary>
    public class GarnonexPanelView : UserControl, IPluginDockPanel
    {
        private readonly TextBlock _warning;
        private readonly ListBox _console;

        public GarnonexPanelView(string userDataFolder, ConsoleContent consoleContent)
        {
            Browser = new WebView2 { CreationProperties = new CoreWebView2CreationProperties { UserDataFolder = userDataFolder } };
            _warning = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(8), Visibility = Visibility.Collapsed };
            _console = new ListBox { ItemsSource = consoleContent.ConsoleOutput, Height = 120 };
            consoleContent.ScrollRequested += () => Dispatcher.BeginInvoke(() =>
            {
                if (_console.Items.Count > 0)
                    _console.ScrollIntoView(_console.Items[_console.Items.Count - 1]);
            });

            var layout = new DockPanel();
            DockPanel.SetDock(_warning, Dock.Top);
            DockPanel.SetDock(_console, Dock.Bottom);
            layout.Children.Add(_warning);
            layout.Children.Add(_console);
            layout.Children.Add(Browser);
            Content = layout;
        }

        public string Title => "GarnonexSpec";

        public WebView2 Browser { get; }

        public void Enable(bool enabled, string warning)
        {
            Browser.IsEnabled = enabled;
            _warning.Text = warning;
            _warning.Visibility = enabled ? Visibility.Collapsed : Visibility.Visible;
        }

        public void Navigate(string url)
        {
            Browser.Source = new Uri(url);
        }
    }
}
