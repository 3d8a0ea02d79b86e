// Stands in for Xamarin.Forms' Android platform services: main thread, timers, assemblies, sizes, system resources.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace WelvaDex.Stubs.Android.Platform
{
    public class PlatformServices : IPlatformServices
    {
        private static readonly HttpClient http = new HttpClient();

        public bool IsInvokeRequired => !MainThread.IsMainThread;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => MainThread.Post(action);

        public Ticker CreateTicker() => new InstantTicker();

        /// <summary>
        /// The loaded assemblies, after loading those beside this program (the app and its parts).
        /// </summary>
        public Assembly[] GetAssemblies()
        {
            var loaded = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "WelvaDex*.dll"))
            {
                var name = AssemblyName.GetAssemblyName(file);
                // Files this program does not depend on (e.g. a test beside it) are left alone.
                try
                {
                    if (!loaded.Any(a => a.GetName().Name == name.Name))
                        Assembly.Load(name);
                }
                catch (FileNotFoundException) { }
            }

            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
            => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        /// <summary>
        /// Android's text sizes in dp.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await http.GetAsync(uri, cancellationToken);
            if (!response.IsSuccessStatusCode)
                return null;

            return await response.Content.ReadAsStreamAsync();
        }

        /// <summary>
        /// The app's private storage (Forms keeps its downloaded images' cache there): DATA/IsolatedStorage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStorage(Path.Combine(Host.DataFolder, "IsolatedStorage"));

        public void OpenUriAction(Uri uri) => Console.WriteLine($"[browser] {uri}");

        /// <summary>
        /// Calls back on the main thread after each interval for as long as it returns true.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => MainThread.Post(() =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    timer.Dispose();
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication() => Console.WriteLine("[device] the app asked to quit");

        /// <summary>
        /// Nothing is drawn, so every view measures as one line of text.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            => new SizeRequest(new Size(100, 20));
    }

    /// <summary>
    /// A folder as the app's isolated storage; paths are relative to it.
    /// </summary>
    public class IsolatedStorage : IIsolatedStorageFile
    {
        private readonly string root;

        public IsolatedStorage(string root) => this.root = root;

        private string Full(string path) => Path.Combine(root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
            => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    /// <summary>
    /// The screen: a 1080x1920 phone at density 3.
    /// </summary>
    public class PhoneInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    /// <summary>
    /// Nothing moves on a text screen: as when the system turns animations off, they jump to
    /// their end.
    /// </summary>
    public class InstantTicker : Ticker
    {
        private Timer timer;

        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
            timer ??= new Timer(_ => MainThread.Post(() => SendSignals()), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    /// <summary>
    /// The platform's text styles (Device.Styles), plain.
    /// </summary>
    public class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var dictionary = new ResourceDictionary();
            foreach (var key in new[] { Device.Styles.TitleStyleKey, Device.Styles.SubtitleStyleKey, Device.Styles.BodyStyleKey,
                                        Device.Styles.CaptionStyleKey, Device.Styles.ListItemTextStyleKey, Device.Styles.ListItemDetailTextStyleKey })
                dictionary[key] = new Style(typeof(Label));
            return dictionary;
        }
    }
}
