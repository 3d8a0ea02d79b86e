/*
 * Converts Base64 text into an NGraphics image by decoding it to bytes, decoding those bytes as an
 * Android bitmap, and wrapping that bitmap.
 */
using Android.Graphics;
using Android.Util;
using WelvaDex.Core.UI.Controls;
using NGraphics;

namespace WelvaDex.Droid.UI
{
    public class Base64ImageTranslator : IBase64ImageTranslator
    {
        public IImage GetAvatarFromBase64string(string base64)
        {
            var imageAsBytes = Base64.Decode(base64, Base64Flags.Default);

            var bitmap = BitmapFactory.DecodeByteArray(imageAsBytes, 0, imageAsBytes.Length);
            
            return new BitmapImage(bitmap);
        }
    }
}
