/*
 * Turns an image name into a WPF BitmapImage for ribbon buttons. It first looks for an embedded
 * resource named after the file without its extension. If there is no such resource, it falls back
 * to loading the file from the RibbonIcons folder under the configured asset location. Errors are
 * logged rather than thrown.
 */
#region Usings

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Garnonex.Plugin.Base.Application.Logging;
using Garnonex.Plugin.Base.Application.Settings;
using Garnonex.Plugin.Base.Properties;

#endregion

namespace Garnonex.Plugin.Base.Ribbon;

public class RibbonUtils
{
    private readonly ILogger _logger;
    private readonly PluginSettings _settings;

    public RibbonUtils(PluginSettings settings, ILogger logger)
    {
        _settings = settings;
        _logger = logger;
    }

    public virtual System.Windows.Media.Imaging.BitmapImage SetImage(string imageName)
    {
        System.Windows.Media.Imaging.BitmapImage bitmapImage = null;

        try
        {
            // The extension is dropped before the lookup, so "Garnonex.ico" looks up the resource
            // "Garnonex".
            object myResource = Resources.ResourceManager.GetObject(Path.GetFileNameWithoutExtension(imageName));

            if (myResource != null)
                using (var ms = new MemoryStream())
                {
                    // Bitmaps are re-encoded as PNG and icons are saved in their own format, so
                    // that BitmapImage can decode the stream.
                    if (myResource is Bitmap bitmap)
                        bitmap.Save(ms, ImageFormat.Png);
                    else if (myResource is Icon icon)
                        icon.Save(ms);

                    ms.Seek(0, SeekOrigin.Begin);

                    bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = ms;
                    // OnLoad makes EndInit read the whole stream, which is needed because the
                    // MemoryStream is disposed when the using block ends.
                    bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    bitmapImage.EndInit();
                }

            if (bitmapImage == null)
                bitmapImage = new System.Windows.Media.Imaging.BitmapImage(new Uri("file://" + _settings.AssetLocation + "/RibbonIcons/" + imageName,
                    UriKind.Absolute));
        }
        catch (Exception ex)
        {
            // The exception is logged and the method returns whatever bitmapImage holds, which is
            // null if the failure came before an image was created.
            _logger.LogError(ex.ToString());
        }

        return bitmapImage;
    }
}
