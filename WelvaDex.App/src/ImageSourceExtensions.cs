/*
 * Builds Xamarin.Forms image sources from byte arrays or from resources embedded in the assembly
 * of a given type. The resource loaders copy the manifest stream into memory and pass the bytes to
 * FromByteArray, whose factory opens a new MemoryStream over the same array each time the source
 * is read.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace WelvaDex.App
{
    public static class ImageSourceExtensions
    {
        public static ImageSource FromByteArray(byte[] bytes) => ImageSource.FromStream(() => new MemoryStream(bytes));

        public static ImageSource FromResource(Type type, string resourceName)
        {
            using (var stream = type.GetTypeInfo().Assembly.GetManifestResourceStream(resourceName))
            {
                // A resource that is missing or has no bytes yields null instead of an empty
                // image.
                if (stream == null || stream.Length == 0) { return null; }
                using (var ms = new MemoryStream())
                {
                    stream.CopyTo(ms);
                    return FromByteArray(ms.ToArray());
                }
            }
        }

        public static async Task<ImageSource> FromResourceAsync(Type type, string resourceName)
        {
            // Only the async variant rejects a null or whitespace name before looking it up.
            if (string.IsNullOrWhiteSpace(resourceName))
            {
                return null;
            }

            using (var stream = type.GetTypeInfo().Assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null || stream.Length == 0) { return null; }
                using (var ms = new MemoryStream())
                {
                    await stream.CopyToAsync(ms);
                    return FromByteArray(ms.ToArray());
                }
            }
        }
    }
}
