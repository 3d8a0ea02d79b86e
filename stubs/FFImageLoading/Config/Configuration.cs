// Stand-in for package Xamarin.FFImageLoading: the image loader's settings.
using System.Net.Http;

namespace FFImageLoading.Config
{
    public class Configuration
    {
        /// <summary>
        /// Client that downloads the images; ImageService makes a plain one when none is given.
        /// </summary>
        public HttpClient HttpClient { get; set; }

        public bool AnimateGifs { get; set; } = true;

        public bool FadeAnimationForCachedImages { get; set; } = true;

        /// <summary>
        /// Download timeout in seconds, applied to HttpClient by ImageService.Initialize.
        /// </summary>
        public int HttpReadTimeout { get; set; } = 30;
    }
}
