// Stands in for the Android device's NGraphics platform (WelvaDex.Droid PlatformProvider, Base64ImageTranslator): NGraphics on SkiaSharp.
using System;
using System.IO;
using NGraphics;
using WelvaDex.Core.UI;
using WelvaDex.Core.UI.Controls;

namespace WelvaDex.Stubs.Android.Devices
{
    public class PlatformProvider : IPlatformProvider
    {
        public IPlatform GetPlatform() => new SkiaPlatform();
    }

    public class Base64ImageTranslator : IBase64ImageTranslator
    {
        /// <summary>
        /// Invalid base64 or bytes that are no picture throw.
        /// </summary>
        public IImage GetAvatarFromBase64string(string base64)
        {
            using (var stream = new MemoryStream(Convert.FromBase64String(base64)))
                return new SkiaPlatform().LoadImage(stream);
        }
    }
}
