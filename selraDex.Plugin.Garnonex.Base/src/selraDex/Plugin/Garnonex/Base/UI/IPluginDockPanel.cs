/*
 * Requires a dockable panel to expose only a title.
 */
namespace selraDex.Plugin.Garnonex.Base.UI
{
    public interface IPluginDockPanel
    {
        string Title { get; }
    }
}
