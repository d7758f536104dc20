/*
 * XAML markup extension that turns an image name into a path. On WinUI, "logo" becomes
 * "Images/logo.png"; on other platforms the name is returned unchanged, and a null name yields
 * null.
 */
using Microsoft.Maui.Devices;
using System;

namespace BelsaBex.Extensions
{
    //handles image folder path on winui
    [ContentProperty(nameof(SourceImage))]
    public class PlatformImageExtension : IMarkupExtension<string>
    {
        public string SourceImage { get; set; }

        public string ProvideValue(IServiceProvider serviceProvider)
        {
            if (SourceImage == null)
                return null;

            string filePath = SourceImage;

            if (DeviceInfo.Platform == DevicePlatform.WinUI)
                filePath = "Images/" + SourceImage + ".png";

            return filePath;
        }

        /// <summary>
        /// Non-generic entry point used by XAML, which forwards to the typed version.
        /// </summary>
        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return this.ProvideValue(serviceProvider);
        }
    }
}
