using System;
using System.IO;
using Garnonex.Plugin.Base.Application.Helpers;

namespace Garnonex.Plugin.Base.Application.Logging
{
    /// <summary>
    /// Appends time-stamped errors to GarnonexSpec.log in the add-in's application data folder.
    /// Failing to write is ignored, so logging never throws.
    /// </summary>
    public class Logger : ILogger
    {
        private static readonly object FileLock = new object();
        private readonly DirectoryHelper _directoryHelper;

        public Logger(DirectoryHelper directoryHelper)
        {
            _directoryHelper = directoryHelper;
        }

        public string LogFile => Path.Combine(_directoryHelper.GetApplicationDataFolder(), "GarnonexSpec.log");

        public void LogError(string toLog)
        {
            try
            {
                lock (FileLock)
                {
                    File.AppendAllText(LogFile, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} ERROR {toLog}{Environment.NewLine}");
                }
            }
            catch (Exception)
            {
                // nowhere left to report it
            }
        }
    }
}
