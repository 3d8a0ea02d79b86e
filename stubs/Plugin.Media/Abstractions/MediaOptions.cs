// Stand-in for package Xam.Plugin.Media: the options of a camera shot and of a gallery pick.
namespace Plugin.Media.Abstractions
{
    public class StoreCameraMediaOptions
    {
        public bool AllowCropping { get; set; }

        public bool RotateImage { get; set; }

        /// <summary>
        /// Folder of the picture taken, under the device's picture storage.
        /// </summary>
        public string Directory { get; set; }

        /// <summary>
        /// File name of the picture taken; without an extension, the picture's own is added.
        /// </summary>
        public string Name { get; set; }
    }

    public class PickMediaOptions
    {
        public bool RotateImage { get; set; }
    }
}
