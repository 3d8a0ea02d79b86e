// Stand-in for package Xamarin.FFImageLoading.Forms: the arguments of CachedImage's events.
using System;

namespace FFImageLoading.Forms
{
    public static class CachedImageEvents
    {
        /// <summary>
        /// The picture loaded; its size in pixels.
        /// </summary>
        public class SuccessEventArgs : EventArgs
        {
            public int Width { get; }
            public int Height { get; }

            public SuccessEventArgs(int width, int height)
            {
                Width = width;
                Height = height;
            }
        }

        /// <summary>
        /// The load ended, well or not; Exception tells why it failed.
        /// </summary>
        public class FinishEventArgs : EventArgs
        {
            public Exception Exception { get; }

            public FinishEventArgs(Exception exception)
            {
                Exception = exception;
            }
        }
    }
}
