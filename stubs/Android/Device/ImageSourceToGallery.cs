// Stands in for the Android device's photo gallery (IImageSourceToGallery): saves pictures into the data folder's Pictures.
using System;
using System.IO;
using System.Threading.Tasks;
using WelvaDex.Core.Utils.Files;

namespace WelvaDex.Stubs.Android.Devices
{
    public class ImageSourceToGallery : IImageSourceToGallery
    {
        public static string Folder { get; set; }

        public async Task SaveImageToGalleryAsync(byte[] bytes, string fileName)
        {
            Directory.CreateDirectory(Folder);
            var path = Path.Combine(Folder, Path.GetFileName(fileName));
            await File.WriteAllBytesAsync(path, bytes);
            Console.WriteLine($"[gallery] saved {path}");
        }
    }
}
