// Stand-in for package Xam.Plugin.Media: camera and gallery answered with picture files the device names.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    /// <summary>
    /// A gallery pick is the file itself. A camera shot is a copy of the file, stored as
    /// Directory/Name under the temporary folder, as a camera writes a new picture that the app
    /// may delete.
    /// </summary>
    public class MediaImplementation : IMedia
    {
        private static readonly string storageRoot = Path.Combine(Path.GetTempPath(), "Plugin.Media");

        public Task<bool> Initialize()
            => Task.FromResult(true);

        public async Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            var sourcePath = await AskFilePath("Take a photo");
            if (sourcePath == null)
                return null;

            var name = string.IsNullOrWhiteSpace(options?.Name) ? "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") : options.Name;
            if (!Path.HasExtension(name))
                name += Path.GetExtension(sourcePath);

            var directory = Path.Combine(storageRoot, options?.Directory ?? string.Empty);
            Directory.CreateDirectory(directory);

            var path = Path.Combine(directory, name);
            File.Copy(sourcePath, path, true);
            return new MediaFile(path);
        }

        public async Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            var path = await AskFilePath("Pick a photo");
            return path == null ? null : new MediaFile(path);
        }

        /// <summary>
        /// The full path of the file the user names, or null when cancelled or not an existing file.
        /// </summary>
        private static async Task<string> AskFilePath(string request)
        {
            var ask = CrossMedia.AskFilePath;
            var path = ask == null ? null : await ask(request);
            if (string.IsNullOrWhiteSpace(path))
                return null;

            path = Path.GetFullPath(path.Trim());
            if (!File.Exists(path))
            {
                Console.Error.WriteLine($"[media] no file at {path}");
                return null;
            }

            return path;
        }
    }
}
