namespace Garnonex.Plugin.Base.UI.Forms
{
    public enum TestStatus
    {
        /// <summary>
        /// Outcome of a check shown in a form.
        /// </summary>
        Passed,
        Failed
    }
}
