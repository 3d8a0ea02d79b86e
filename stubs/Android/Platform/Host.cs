// Stands in for the Android device and Xamarin.Forms' Forms.Init: sets up the platform and registers the device's services.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media;
using WelvaDex.Core.Utils;
using WelvaDex.Stubs.Android.Devices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace WelvaDex.Stubs.Android.Platform
{
    public static class Host
    {
        private static readonly object gate = new object();

        /// <summary>
        /// The device's storage: app files (Documents), cache, settings, gallery, accounts.
        /// </summary>
        public static string DataFolder { get; private set; }

        /// <summary>
        /// Asks the person at the device a question (an account, a picture file); null when nobody
        /// can answer. The console program sets it; a test may set its own.
        /// </summary>
        public static Func<string, Task<string>> Ask { get; set; }

        public static Task<string> AskAsync(string question)
            => Ask == null ? Task.FromResult<string>(null) : Ask(question);

        /// <summary>
        /// The default data folder: under the user's local application data.
        /// </summary>
        public static string DefaultDataFolder
            => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "WelvaDex.Stubs.Android");

        /// <summary>
        /// What Forms.Init and the Android head do before the app starts; runs once, later calls
        /// return at once.
        /// </summary>
        public static void SetUpPlatform(string dataFolder)
        {
            lock (gate)
            {
                if (DataFolder != null)
                    return;

                DataFolder = Path.GetFullPath(dataFolder ?? DefaultDataFolder);
                Directory.CreateDirectory(DataFolder);

                // The app's files (WelvaDex.Droid FileSystem) live in the Personal folder, which is
                // HOME/Documents here.
                Environment.SetEnvironmentVariable("HOME", DataFolder);
                Directory.CreateDirectory(Path.Combine(DataFolder, "Documents"));
                MonkeyCache.LiteDB.Barrel.BasePath = Path.Combine(DataFolder, "cache");
                Plugin.Settings.CrossSettings.BasePath = Path.Combine(DataFolder, "settings");
                ImageSourceToGallery.Folder = Path.Combine(DataFolder, "Pictures");
                AddressBook.FilePath = Path.Combine(DataFolder, "contacts.json");

                MainThread.Start();
                Device.PlatformServices = new PlatformServices();
                Device.Info = new PhoneInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();

                DependencyService.Register<ThreadManager>();
                DependencyService.Register<DeviceInfos>();
                DependencyService.Register<DeviceSleep>();
                DependencyService.Register<WelvaDex.Droid.Utils.IO.FileSystem>();
                DependencyService.Register<ImageLuminance>();
                DependencyService.Register<PlatformProvider>();
                DependencyService.Register<Base64ImageTranslator>();
                DependencyService.Register<AudioPlayer>();
                DependencyService.Register<InternalNotification>();
                DependencyService.Register<Localize>();
                DependencyService.Register<ImageSourceToGallery>();
                DependencyService.Register<AddressBook>();
                DependencyService.Register<GoogleSignInManager>();
                DependencyService.Register<FacebookSignInManager>();
                DependencyService.Register<PushNotifications>();
                DependencyService.Register<GroupVoiceInteraction>();
                DependencyService.Register<MessagingService>();

                CrossMedia.AskFilePath = request => AskAsync($"{request}: path of a picture file (empty to cancel)");
            }
        }
    }
}
