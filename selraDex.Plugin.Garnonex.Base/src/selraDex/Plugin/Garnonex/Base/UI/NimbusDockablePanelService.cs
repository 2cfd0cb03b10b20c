/*
 * Shares one static redraw callback, which UpdateProperties invokes after committing.
 */
namespace selraDex.Plugin.Garnonex.Base.UI
{

    public static class NimbusDockablePanelService
    {
        public delegate void RedrawDelegate();

        public static RedrawDelegate Redraw;

    }
}
