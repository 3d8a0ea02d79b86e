/*
 * Holds app-wide state as a single instance resolved through the Xamarin.Forms DependencyService.
 * The static constructor registers the type so that Current can resolve it. Construction sets the
 * cache application id, loads the LastRun history and the first-launch flag, then sets up
 * translation and the image loader, except inside the XAML previewer. Version strings, insights
 * events and exception reporting go to callbacks that the host platform assigns. When a callback
 * is unset, versions read "Unknown" and events are dropped. CanReconnectUser combines the stored
 * credentials in LastRun with the external sign-in state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ModernHttpClient;
using WelvaDex.Core.Insights;
using WelvaDex.Core.History;
using WelvaDex.Core.Push;
using WelvaDex.Core.Translate;
using WelvaDex.Core.Utils.Auth;
using WelvaDex.Core.Utils.Device;
using FFImageLoading;
using FFImageLoading.Config;
using MonkeyCache.LiteDB;
using Plugin.Connectivity;
using Plugin.Settings;
using Xamarin.Forms;

namespace WelvaDex.Core
{
    public class Application
    {
        #region INIT
        private static object lockObject = new object();
        public const string FIRST_LAUNCH = "app.alreadyLaunched";

        /// <summary>
        /// DependencyService.Get returns one shared instance per type by default, so every access
        /// returns the same object.
        /// </summary>
        public static Application Current => DependencyService.Get<Application>();

        public global::Xamarin.Forms.Application AppInstance
            => global::Xamarin.Forms.Application.Current;

        /// <summary>
        /// Runs before any static member is used, so the type is registered before Current first
        /// resolves it.
        /// </summary>
        static Application()
        {
            DependencyService.Register<Application>();
        }

        /// <summary>
        /// Returns early in the designer previewer so that translation loading and image-service
        /// setup do not run at design time. The image loader's HttpClient uses
        /// FFImageLoaderClientHandler, so image requests carry the session's bearer token.
        /// </summary>
        public void Initialize()
        {
            if (IsXAMLPreviewer)
                return;

            TranslationManager.Initialize();

            // Set Http config for FF images loader
            ImageService.Instance.Initialize(new Configuration
            {
                HttpClient = new System.Net.Http.HttpClient(new FFImageLoaderClientHandler()),
                AnimateGifs = true,
                FadeAnimationForCachedImages = false,
                HttpReadTimeout = 60
            });
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Do not use Application constructor, use Current static property")]
        public Application()
        {
            // Set first in the constructor, so any Barrel use that follows is tied to this
            // application id.
            Barrel.ApplicationId = Caching.ApplicationUniqueID;

            LastRun = LastRun.Get();
            // Defaults to true when the key has never been written, so a fresh install reads as a
            // first launch until SetFirstLaunch stores false.
            IsFirstLaunch = CrossSettings.Current.GetValueOrDefault(FIRST_LAUNCH, true);
            Initialize();
        }
        #endregion

        public static bool IsXAMLPreviewer => DesignMode.IsDesignModeEnabled;

        public Session Session => Session.Current;

        /// <summary>
        /// Mode is fixed at production, so IsDevelopmentMode and IsPreprodMode are always false.
        /// </summary>
        public ApplicationMode Mode => ApplicationMode.production;

        public LastRun LastRun { get; private set; }

        public bool IsSimulator { get; set; }

        /// <summary>
        /// Falls back to "Unknown" when the callback is null or returns null. For example, with no
        /// OnGetAppVersion assigned, GetUserAgent yields "WelvaDex.io Unknown - " followed by the
        /// system name.
        /// </summary>
        public string AppVersion => OnGetAppVersion?.Invoke() ?? "Unknown";
        public string BuildVersion => OnGetAppBuildVersion?.Invoke() ?? "Unknown";

        public Func<string> OnGetAppVersion { get; set; } = null;
        public Func<string> OnGetAppBuildVersion { get; set; } = null;

        public bool IsFirstLaunch { get; private set; }

        public bool IsDevelopmentMode => Mode == ApplicationMode.development;

        public bool IsPreprodMode => Mode == ApplicationMode.preprod;

        public bool IsProductionMode => Mode == ApplicationMode.production;

        /// <summary>
        /// True when LastRun holds a non-blank email and a non-blank password, or when
        /// SignInManager reports any external provider other than None. A new SignInManager is
        /// built on each read.
        /// </summary>
        public bool CanReconnectUser
        {
            get
            {
                var signInManager = new SignInManager();

                var hasLastEmailAndPassword = !string.IsNullOrWhiteSpace(LastRun?.LastEmail)
                                              && !string.IsNullOrWhiteSpace(LastRun?.LastPassword);
                var isConnectedWithProvider = signInManager.ConnectedWithExternalProvider() != SignInProvider.None;

                return hasLastEmailAndPassword || isConnectedWithProvider;
            }
        }

        /// <summary>
        /// When the connectivity plugin is unsupported on the platform, the device is treated as
        /// connected.
        /// </summary>
        public bool IsConnectedDevice => CrossConnectivity.IsSupported
            ? CrossConnectivity.Current.IsConnected
            : true;

        /// <summary>
        /// Stores false under FIRST_LAUNCH and updates the cached flag, so both this run and later
        /// launches see the app as already launched.
        /// </summary>
        public void SetFirstLaunch()
        {
            CrossSettings.Current.AddOrUpdateValue(FIRST_LAUNCH, false);
            IsFirstLaunch = false;
        }

        public string GetUserAgent()
        {
            return $"WelvaDex.io {AppVersion} - {DeviceInfosFactory.Get().GetSystemName()}";
        }

        /// <summary>
        /// Clears the stored history, then re-reads it through LastRun.Get so the property reflects
        /// the state after clearing.
        /// </summary>
        public void ClearHistory()
        {
            LastRun.Clear();
            LastRun = LastRun.Get();
        }

        public Action<string, Dictionary<string, string>> OnInsightsEvent { get; set; }
        public Action<Exception, Dictionary<string, string>> OnPropargateException { get; set; }

        public void InsightsEvents(ApplicationInsightsEvents eventEnum)
        {
            this.InsightsEvents(eventEnum, null);
        }

        public void InsightsEvents(ApplicationInsightsEvents eventEnum, Dictionary<string, string> data)
        {
            // Turns the enum value into its description text before handing it to the callback.
            // Nothing happens when no callback is assigned.
            OnInsightsEvent?.Invoke(ApplicationInsightEventDescriptionAttribute.GetDescription(eventEnum), data);
        }

        public void PropagateException(Exception exception)
        {
            this.PropagateException(exception, null);
        }

        /// <summary>
        /// Forwards to the host-assigned handler. The exception is dropped when
        /// OnPropargateException is null.
        /// </summary>
        public void PropagateException(Exception exception, Dictionary<string, string> data)
        {
            OnPropargateException?.Invoke(exception, data);
        }
    }
}
