// Stand-in for package Xamarin.FFImageLoading: how far an image download has come.
namespace FFImageLoading
{
    public struct DownloadProgress
    {
        public DownloadProgress(int current, int total)
        {
            Current = current;
            Total = total;
        }

        /// <summary>
        /// Bytes received so far.
        /// </summary>
        public int Current { get; }

        /// <summary>
        /// Bytes expected in all; 0 when the server did not tell.
        /// </summary>
        public int Total { get; }
    }
}
