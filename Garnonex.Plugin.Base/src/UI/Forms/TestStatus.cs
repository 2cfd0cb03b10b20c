/*
 * Pass or fail outcome of a test.
 */
namespace Garnonex.Plugin.Base.UI.Forms
{
    public enum TestStatus
    {
        Passed,
        Failed
    }
}
