/*
 * Classifies an image as Light or Dark by loading it downsampled through FFImageLoading and
 * counting pixels whose perceived lightness is below 150. LoadImageFromSource maps the Forms
 * ImageSource kind (URI, file or stream) to the matching FFImageLoading load call, and
 * GetImageLuminanceAsync runs the pixel count on the resulting bitmap. Any exception while loading
 * or counting ends in Light.
 */
using Android.Graphics;
using WelvaDex.Core.Utils.Helpers;
using FFImageLoading;
using FFImageLoading.Work;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace WelvaDex.Droid.UI
{
    public class ImageLuminance : IImageLuminance
    {
        private TaskParameter LoadImageFromSource(ImageSource source)
        {
            if (source is UriImageSource)
                return ImageService.Instance.LoadUrl((source as UriImageSource).Uri.ToString());
            if (source is FileImageSource)
                return ImageService.Instance.LoadFile((source as FileImageSource).File);
            if (source is StreamImageSource)
                return ImageService.Instance.LoadStream((source as StreamImageSource).Stream);

            // Any other ImageSource kind gives null, so the DownSample call in
            // GetImageLuminanceAsync throws, is caught there, and the result is Light.
            return null;
        }

        public async Task<Luminance> GetImageLuminanceAsync(ImageSource image)
        {
            try
            {
                var drawable = await LoadImageFromSource(image).DownSample()
                                                               .AsBitmapDrawableAsync();

                // Threshold is 45% of all pixels; a 100×100 bitmap gives 4500.
                double threshold = drawable.Bitmap.Width * drawable.Bitmap.Height * 0.45;
                byte[] pixelData;
                var width = drawable.Bitmap.Width;
                var height = drawable.Bitmap.Height;
                var pixels = new int[width * height];
                drawable.Bitmap.GetPixels(pixels, 0, width, 0, 0, width, height);
                pixelData = new byte[pixels.Length * 4];
                // Each packed ARGB int is split into four bytes stored as R, G, B, A, so the loop
                // below reads red at offset 0 and steps by 4; alpha is carried along but never
                // read.
                for (int i = 0; i < pixels.Length; i++)
                {
                    pixelData[i * 4 + 0] = (byte)((pixels[i] >> 16) & 0xFF);
                    pixelData[i * 4 + 1] = (byte)((pixels[i] >> 8) & 0xFF);
                    pixelData[i * 4 + 2] = (byte)(pixels[i] & 0xFF);
                    pixelData[i * 4 + 3] = (byte)((pixels[i] >> 24) & 0xFF);
                }

                var byteBufferPointer = 0;
                var darkerPixelCount = 0;

                while (byteBufferPointer < pixelData.Length)
                {
                    var red = pixelData[byteBufferPointer + 0];
                    var green = pixelData[byteBufferPointer + 1];
                    var blue = pixelData[byteBufferPointer + 2];

                    // Rec. 601 luma weights that sum to 1: white scores 255, black 0, and a gray
                    // of 128 scores 128, which counts as darker.
                    var perceivedLightness = (0.299 * red + 0.587 * green + 0.114 * blue);

                    if (perceivedLightness < 150)
                        darkerPixelCount++;

                    byteBufferPointer += 4;
                }

                // At or above the threshold the result is Light, below it Dark; with 10000 pixels,
                // 4500 darker pixels give Light and 4499 give Dark.
                return darkerPixelCount >= threshold ? Luminance.Light : Luminance.Dark;
            }
            catch (System.Exception ex)
            {
                var text = ex.ToString();
            }

            return Luminance.Light;
        }
    }
}
