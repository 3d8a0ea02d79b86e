// Stand-in for package Xam.Plugin.Media: entry point of the device's camera and photo gallery.
using System;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        private static readonly Lazy<MediaImplementation> implementation = new Lazy<MediaImplementation>(() => new MediaImplementation());

        /// <summary>
        /// Set by the device: asks the user for the path of a picture file, given what is asked
        /// for ("Take a photo" or "Pick a photo"). Null or empty means the user cancelled. Without
        /// it no picture is ever chosen.
        /// </summary>
        public static Func<string, Task<string>> AskFilePath { get; set; }

        public static IMedia Current => implementation.Value;
    }
}
