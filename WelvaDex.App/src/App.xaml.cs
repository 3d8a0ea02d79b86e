/*
 * Application entry point that picks the first page from the launch options, then ties app
 * lifecycle events to push notification registration, connectivity messages and session resources.
 * The constructor forwards connectivity changes to the messaging service, and
 * SubscribeToMessagingService turns them into showing or hiding a modal NoConnectionPage. OnStart
 * wires push events and calls OnResume itself, so delegates are set up on launch as well as on
 * every return from the background. OnSleep and OnResume share the registered flag so
 * subscriptions are torn down and restored once per sleep/resume pair. OnStart also resets the
 * cache when the environment mode has changed and runs pending caching commands behind a progress
 * popup.
 */
using WelvaDex.App.Caching;
using WelvaDex.App.Popups;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.App.Views;
using WelvaDex.App.Views.Login;
using WelvaDex.App.Views.Menu;
using WelvaDex.App.Views.Menu.Notifications;
using WelvaDex.App.Views.Walkthrough;
using WelvaDex.Core;
using WelvaDex.Core.Extensions;
using WelvaDex.Core.Push;
using WelvaDex.Core.Push.Events;
using WelvaDex.Core.UI.Theme;
using WelvaDex.Core.Utils;
using WelvaDex.Core.Utils.Notifications;
using FFImageLoading;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Plugin.Settings;
using Rg.Plugins.Popup.Services;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

namespace WelvaDex.App
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// Holds the lowercased Core application mode last seen, so OnStart can detect a switch of
        /// environment between launches.
        /// </summary>
        private const string LAST_ENVIRONMENT_SETTINGS_KEY = "lastEnvironment.settingKey";

        /// <summary>
        /// True between a resume and the next sleep; guards against subscribing or tearing down
        /// twice.
        /// </summary>
        private bool registered;
        /// <summary>
        /// Lets OnResume skip reloading the displayed page on the resume that OnStart triggers at
        /// launch.
        /// </summary>
        private bool firstRun = true;

        public App () : this(new AppLaunchOptions())
        {           
        }

        public App (AppLaunchOptions launchOptions)
        {
            InitializeComponent();

            Source.Init();

            if (!Core.Application.IsXAMLPreviewer)
            {
                // The handler stays attached for the app's lifetime; whether the message is acted
                // on depends on the subscription made in SubscribeToMessagingService.
                CrossConnectivity.Current.ConnectivityChanged += (sender, e) =>
                {
                    Core.Utils.MessagingServiceFactory.Current.SendMessage<bool>("app.connection.state.change", e.IsConnected);
                };
            }

            if (launchOptions.IsFirstLaunch)
            {
                var currentMode = Core.Application.Current.Mode;
                // Storing the mode here makes the check in OnStart match on a first launch, so the
                // cache is not wiped and the page is not replaced.
                CrossSettings.Current.AddOrUpdateValue(LAST_ENVIRONMENT_SETTINGS_KEY, currentMode.ToString().ToLower(), null);

                MainPage = new BasePage();
            }
            else
            {
                if (launchOptions.NotificationData is null)
                {
                    // Without notification data, users who can be reconnected go to ReconnectUser;
                    // others get a sign-in page wrapped in a NavigationPage with the theme bar
                    // color.
                    MainPage = !launchOptions.CanReconnectUser ? new NavigationPage(new SignIn())
                                                                     {
                                                                         BarTextColor = Core.UI.Theme.Colors.BarTextColor
                                                                     } : new ReconnectUser() as Page;
                }
                else
                {
                    MainPage = ReconnectUser.FromNotificationData(launchOptions.NotificationData);
                }
            }
        }
        #region Push notifications handling

        /// <summary>
        /// Runs when the platform issues a push token. It re-registers unless a registration id
        /// exists and the stored token equals the new one. The existing id, possibly empty, is
        /// passed so the service can update that registration.
        /// </summary>
        private static async void PushDeviceTokenRefreshed(object sender, TokenEventArgs args)
        {
            if(!String.IsNullOrWhiteSpace(Settings.AzureRegistrationId) && Settings.DevicePushToken.Equals(args.Token))
            {
                return;
            }

            var deviceService = Services.Factory.Instantiate<IDeviceService>();
            var registrationInformation = await deviceService.RegisterDevice(Settings.AzureRegistrationId, args.Token);

            // Settings are left untouched on failure, so the next token refresh tries again.
            if(registrationInformation is null)
            {
                Trace.WriteLine("Unable to enable push notification, registration failed ...");
                return;
            }

            Settings.DevicePushToken = args.Token;
            Settings.AzureRegistrationId = registrationInformation.RegistrationId;
        }

        private static void PushReceived(object sender, NotificationEventArgs args)
        {
            MessagingServiceFactory.Current.SendMessage<NotificationBase>("notification.push.received", args.Notification);
        }

        private static void PushOpened(object sender, ReponseEventArgs args)
        {
            MessagingServiceFactory.Current.SendMessage<NotificationBase>("notification.push.opened", args.Notification);
        }

        private static void UnregisteredDevice(object sender, UnregisterDeviceEventArgs args)
        {
            // The unregister call is not awaited; the stored token and id are cleared at once
            // either way.
            Services.Factory.Instantiate<IDeviceService>().UnregisterDevice(Settings.AzureRegistrationId).ConfigureAwait(false);

            Settings.DevicePushToken = String.Empty;
            Settings.AzureRegistrationId = String.Empty;
        }

        private void UnsubscribeToMessagingService()
        {
            MessagingServiceFactory.Current.Unsubscribe<bool>("app.connection.state.change");
        }

        private void SubscribeToMessagingService()
        {
            MessagingServiceFactory.Current.Subscribe<bool>("app.connection.state.change", async (svc, connected) =>
            {
                // Whether a NoConnectionPage is already on the modal stack decides which action,
                // if any, is needed.
                var alreadyCanReadPage = Xamarin.Forms.Application.Current.MainPage.Navigation.ModalStack.Any(b => b.GetType() == typeof(Views.NoConnectionPage));

                // Nothing to do when the screen already matches the state, e.g. connected with no
                // modal, or disconnected with the modal shown.
                if((connected && !alreadyCanReadPage) || (!connected & alreadyCanReadPage))
                {
                    return;
                }

                // Connection came back while the modal is up: pop it.
                if (connected & alreadyCanReadPage)
                {
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync();
                    return;
                }

                // Connection lost and no modal yet: push it on the main thread, since the message
                // may arrive from another thread.
                if(!connected && !alreadyCanReadPage)
                {
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalOnMainThreadAsync(new Views.NoConnectionPage());
                }
            });
        }

        #endregion

        /// <summary>
        /// Routes Core insight events to AppCenter Analytics and propagated exceptions to AppCenter
        /// Crashes, then listens for connectivity messages.
        /// </summary>
        private void InitializeDelegates()
        {
            // Events Tracking
            Core.Application.Current.OnInsightsEvent = Analytics.TrackEvent;

            Core.Application.Current.OnPropargateException = Crashes.TrackError;

            SubscribeToMessagingService();
        }
        
        protected override void OnStart()
        {
            //Diagnostic
            AppCenter.Start(Settings.AppCenter.Secrets, typeof(Analytics), typeof(Crashes));

            //Push Notification handling
            Notification.CurrentManager.OnDeviceTokenRefresh += PushDeviceTokenRefreshed;
            Notification.CurrentManager.OnUnregisterDevice += UnregisteredDevice;
            Notification.CurrentManager.OnNotificationReceived += PushReceived;
            Notification.CurrentManager.OnNotificationOpened += PushOpened;

            // Called here so launch goes through the same registration path as a return from
            // background; registered then keeps later resumes from repeating it.
            OnResume();

            var lastEnvUsed = CrossSettings.Current.GetValueOrDefault(LAST_ENVIRONMENT_SETTINGS_KEY, string.Empty, null);

            // A missing value or a different mode, e.g. stored "test" versus current "production",
            // means cached data belongs to another environment.
            if (string.IsNullOrWhiteSpace(lastEnvUsed) || lastEnvUsed.ToLower() != WelvaDex.Core.Application.Current.Mode.ToString().ToLower())
            {
                Caching.Factory.CleanCompleteCache();

                CrossSettings.Current.AddOrUpdateValue(LAST_ENVIRONMENT_SETTINGS_KEY, WelvaDex.Core.Application.Current.Mode.ToString().ToLower(), null);

                Xamarin.Forms.Application.Current.SetMainPage(new NavigationPage(new SignIn())
                                                                      {
                                                                          BarTextColor = Core.UI.Theme.Colors.BarTextColor
                                                                      });
            }

            var commandsToApply = Caching.Factory.Instantiate<Caching.Interfaces.ICachingCommandService>().GetCommandsToApply();

            // The popup is shown only if at least one command must execute, but then every
            // returned command is applied in order.
            if(commandsToApply.Any(b => b.MustExecute))
            {
                Core.Utils.Device.ThreadManagerFactory.ExecuteOnMainThread(async () =>
                {
                    var popup = new ApplyingCommandPopup();

                    await PopupNavigation.Instance.PushAsync(popup);
                    // Gives the popup time to appear before work starts; the delay at the end
                    // keeps it from closing instantly.
                    await Task.Delay(275);

                    int position = 0;
                    int cCount = commandsToApply.Count();
                    foreach (var command in commandsToApply)
                    {

                        await command.BeforeApplyAsync();
                        await command.ApplyAsync();
                        await command.AfterApplyAsync();

                        // Each command is persisted right after its own steps finish, before the
                        // next one starts.
                        command.Persist();

                        position++;
                        popup.setProgressValue(position / cCount);
                    }

                    await Task.Delay(275);
                    await PopupNavigation.Instance.PopAsync();
                });
            }
        }
        
        protected override void OnSleep()
        {
            base.OnSleep();

            // Tells FFImageLoading to stop pending image work while the app is in the background;
            // OnResume turns this back off.
            ImageService.Instance.SetExitTasksEarly(true);

            // Skips teardown when OnResume has not registered since the last sleep.
            if (!registered) return;
            try
            {
                UnsubscribeToMessagingService();

                // The return still runs the finally block, so registered is cleared even when no
                // user is signed in.
                if (Core.Application.Current.Session.User is null) return;

                // Closes the websocket, transcription client and group voice connection so none
                // stays open while the app sleeps.
                Core.Session.Current?.InternalWebsocketClient?.WebsocketClient?.Close();
                Core.Application.Current.Session?.TranscriptionClient?.Stop();
                GroupVoiceInteractionFactory.Instance?.CloseConnection();
            }
            catch (Exception error)
            {
                Core.Application.Current.PropagateException(error, new System.Collections.Generic.Dictionary<string, string>
                                                                        {
                                                                            { "ApplicationState", "OnSleep" }
                                                                        });
            }
            finally
            {
                // Cleared even after an exception, so the next OnResume registers again.
                registered = false;
            }
        }
        
        protected override void OnResume()
        {
            base.OnResume();

            ImageService.Instance.SetExitTasksEarly(false);

            // OnStart calls OnResume itself, so this stops a second registration when the platform
            // also signals resume.
            if (registered) return;

            registered = true;

            InitializeDelegates();

            try
            {
                // Renewal starts when a user is set or the token is invalid; the task is not
                // awaited, so resume continues straight away.
                if (!(Core.Application.Current.Session.User is null) || !Core.Application.Current.Session.IsValidToken)
                {
                    Core.Application.Current.Session.RenewAuthToken().ConfigureAwait(false);
                }
                
                // On the launch pass there is no page yet that needs a refresh.
                if (firstRun) return;

                // Refresh current displayed page
                if(MainPage is LeftMenuMasterDetailPage mpage)
                {
                    // Only pages that implement IReloadableOnResume, shown in the master-detail
                    // menu, are told to reload.
                    if (mpage.DisplayedPage is IReloadableOnResume r)
                    {
                        r.OnResume();
                    }
                }
            }
            catch (Exception e)
            {
                // Wraps the error and tags it with the device's system name, or "Unknown" when
                // device info gives none.
                Core.Application.Current.PropagateException(
                    new Exception("Error on resume app", e),
                    new System.Collections.Generic.Dictionary<string, string>
                    {
                        {"OperatingSystem", Core.Utils.Device.DeviceInfosFactory.Get()?.GetSystemName() ?? "Unknown" }
                    }
                );
            }
            finally
            {
                // Set in finally so later resumes reload the page even if this first one failed.
                firstRun = false;
            }
        }
    }
}
