/*
 * Marks a state object that can supply a value for transfer.
 */
namespace Garnonex.Plugin.Base.Panels.State
{
    public interface IScriptingDto
    {
        object ObjectForTransfer();
    }
}
