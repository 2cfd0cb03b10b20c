/*
 * Extracts a zip archive into a folder and returns the full paths of the top-level extracted files
 * whose names end in the given extensions. An existing target folder is deleted first, because
 * ZipFile.ExtractToDirectory throws if a file it writes already exists. On any exception the error
 * is logged, the archive and every .tmp file in its folder are deleted, and the paths gathered so
 * far are returned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Garnonex.Plugin.Base.Application.Logging;

namespace Garnonex.Plugin.Base.Application.Helpers
{
    public class ZipHelper
    {
        private readonly ILogger _logger;

        public ZipHelper(ILogger logger)
        {
            _logger = logger;
        }

        public List<string> Unzip(string zipLocation, string extractionLocation, List<string> fileExtensions)
        {
            var fileNames = new List<string>();

            try
            {
                if (Directory.Exists(extractionLocation))
                {
                    try
                    {
                        // If the old folder cannot be deleted, nothing is extracted and no error
                        // is logged, yet the search below still lists any matching files left in
                        // that folder.
                        if (CleanUpDirectory(extractionLocation))
                        {
                            ZipFile.ExtractToDirectory(zipLocation, extractionLocation);
                        }
                    }
                    catch (Exception)
                    {
                        // A failed extraction is handled as in the outer catch: logged, archive
                        // removed, nothing listed.
                        throw;
                    }
                }
                else
                {
                    ZipFile.ExtractToDirectory(zipLocation, extractionLocation);
                }

                foreach (var fileExtension in fileExtensions)
                {
                    // Searches the top level only, and an extension listed twice adds its files
                    // twice.
                    var extractedFiles = Directory.GetFiles(extractionLocation, "*" + fileExtension);
                    fileNames.AddRange(extractedFiles);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("Error unziping files: " + ex.ToString());
                CleanUp(zipLocation);
            }

            return fileNames;
        }

        private bool CleanUp(string zipLocation)
        {
            try
            {
                var fileInfo = new FileInfo(zipLocation);
                foreach (var file in Directory.GetFiles(fileInfo.DirectoryName))
                {
                    // EndsWith here is case-sensitive, so a file ending in .TMP is kept.
                    if (file.EndsWith(".tmp"))
                    {
                        File.Delete(file);
                    }
                }

                File.Delete(zipLocation);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private bool CleanUpDirectory(string location)
        {
            try
            {
                Directory.Delete(location, true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
