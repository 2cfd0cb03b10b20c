/*
 * Minimal logging contract that accepts one error message string.
 */
namespace Garnonex.Plugin.Base.Application.Logging
{
    public interface ILogger
    {
        void LogError(string toLog);
    }
}
