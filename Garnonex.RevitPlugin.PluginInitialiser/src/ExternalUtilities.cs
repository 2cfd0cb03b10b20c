/*
 * Opens a web address or a folder through the Windows shell's default handler.
 */
using System.Diagnostics;

namespace Garnonex.RevitPlugin.PluginInitialiser
{
    public static class ExternalUtilities
    {
        public static void OpenURLOrFileLocation(string urlOrFolderLocation)
        {
            // Any exception from starting the process is caught and dropped, so callers get no
            // sign of whether anything opened.
            try
            {
                Process process = new Process();
                process.StartInfo.UseShellExecute = true;
                process.StartInfo.FileName = urlOrFolderLocation;
                process.StartInfo.Verb = "Open";
                process.Start();
            }
            catch
            {

            }
        }
    }
}
