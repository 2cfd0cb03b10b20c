/*
 * Compares the installed version with the latest one and supplies the download URL.
 */
using System;

namespace Garnonex.Plugin.Base.Versioning
{
    public interface IVersioningService
    {
        bool RunningLatestVersion();

        Version GetInstalledVersion();

        string GetDownloadLatestUrl();
    }
}
