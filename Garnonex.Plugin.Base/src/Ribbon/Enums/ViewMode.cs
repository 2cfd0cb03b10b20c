/*
 * Two view modes: a family document or a regular document.
 */
namespace Garnonex.Plugin.Base.Ribbon.Enums
{
    public enum ViewMode
    {
        Family,
        Document
    }
}
