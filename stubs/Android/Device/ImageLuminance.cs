// Stands in for the Android device's image luminance (WelvaDex.Droid ImageLuminance): the picture's pixels read with SkiaSharp.
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using SkiaSharp;
using WelvaDex.Core.Utils.Helpers;
using Xamarin.Forms;

namespace WelvaDex.Stubs.Android.Devices
{
    public class ImageLuminance : IImageLuminance
    {
        private static readonly HttpClient http = new HttpClient();

        /// <summary>
        /// As on Android: at least 45% of pixels darker than 150 (Rec. 601 luma) gives Light,
        /// otherwise Dark; a source that cannot be read gives Light.
        /// </summary>
        public async Task<Luminance> GetImageLuminanceAsync(ImageSource image)
        {
            try
            {
                using (var bitmap = SKBitmap.Decode(await ReadAsync(image)))
                {
                    double threshold = bitmap.Width * bitmap.Height * 0.45;
                    var darkerPixelCount = 0;
                    foreach (var pixel in bitmap.Pixels)
                    {
                        if (0.299 * pixel.Red + 0.587 * pixel.Green + 0.114 * pixel.Blue < 150)
                            darkerPixelCount++;
                    }

                    return darkerPixelCount >= threshold ? Luminance.Light : Luminance.Dark;
                }
            }
            catch (System.Exception)
            {
                return Luminance.Light;
            }
        }

        private static async Task<byte[]> ReadAsync(ImageSource source)
        {
            switch (source)
            {
                case UriImageSource uri:
                    return await http.GetByteArrayAsync(uri.Uri);
                case FileImageSource file:
                    return File.ReadAllBytes(file.File);
                case StreamImageSource stream:
                    using (var input = await ((IStreamImageSource)stream).GetStreamAsync())
                    using (var copy = new MemoryStream())
                    {
                        await input.CopyToAsync(copy);
                        return copy.ToArray();
                    }
                default:
                    return null;
            }
        }
    }
}
