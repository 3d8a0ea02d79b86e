// Stand-in for package Xam.Plugin.Media: a picture file taken or picked.
using System.IO;

namespace Plugin.Media.Abstractions
{
    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>
        /// A new read stream over the file, which the caller disposes. The file is stored as it
        /// was taken, so there is nothing to rotate.
        /// </summary>
        public Stream GetStreamWithImageRotatedForExternalStorage()
            => File.OpenRead(Path);
    }
}
