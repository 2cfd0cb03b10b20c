using System;
using System.IO;

namespace Garnonex.Plugin.Base.Application.Helpers
{
    /// <summary>
    /// The add-in's own folder under the user's local application data.
    /// </summary>
    public class DirectoryHelper
    {
        public virtual string GetApplicationDataFolder()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GarnonexSpec");
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
