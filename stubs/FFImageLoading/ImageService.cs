// Stand-in for package Xamarin.FFImageLoading: the image loader's shared service and its state.
using System;
using System.Net.Http;
using FFImageLoading.Config;

namespace FFImageLoading
{
    /// <summary>
    /// Holds the configuration the image views load with, and whether pending loads should stop
    /// early (the app is in the background).
    /// </summary>
    public class ImageService
    {
        private static readonly Lazy<ImageService> instance = new Lazy<ImageService>(() => new ImageService());

        private volatile Configuration config;
        private volatile bool exitTasksEarly;

        public static ImageService Instance => instance.Value;

        /// <summary>
        /// The configuration given to Initialize, or a default one until then.
        /// </summary>
        public Configuration Config
        {
            get
            {
                if (config == null)
                    Initialize(new Configuration());

                return config;
            }
        }

        public bool ExitTasksEarly => exitTasksEarly;

        public void Initialize(Configuration configuration)
        {
            if (configuration == null)
                throw new ArgumentNullException(nameof(configuration));

            if (configuration.HttpClient == null)
                configuration.HttpClient = new HttpClient();

            configuration.HttpClient.Timeout = TimeSpan.FromSeconds(configuration.HttpReadTimeout);
            config = configuration;
        }

        public void SetExitTasksEarly(bool exitTasksEarly)
        {
            this.exitTasksEarly = exitTasksEarly;
        }
    }
}
