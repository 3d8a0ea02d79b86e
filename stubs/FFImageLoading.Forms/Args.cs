// Stand-in for package Xamarin.FFImageLoading.Forms: the arguments image views pass to their commands.
using System;

namespace FFImageLoading.Args
{
    public class DownloadProgressEventArgs : EventArgs
    {
        public DownloadProgress DownloadProgress { get; set; }
    }

    public class ErrorEventArgs : EventArgs
    {
        public Exception Exception { get; set; }
    }
}
