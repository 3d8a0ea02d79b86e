// Stands in for the Android head's SplashActivity and MainActivity: points the app at the servers and starts it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using WelvaDex.App;
using WelvaDex.App.Popups;
using WelvaDex.App.Views.Menu;
using WelvaDex.Core;
using WelvaDex.Core.Push;
using WelvaDex.Core.Utils.Gravatar;
using WelvaDex.Droid.Utils.Notifications;
using WelvaDex.Stubs.Android.Devices;
using WelvaDex.Stubs.Android.Platform;

namespace WelvaDex.Stubs.Android
{
    public static class Start
    {
        /// <summary>
        /// Points every client setting at the server stand-in, e.g. "http://127.0.0.1:5000".
        /// </summary>
        public static void PointAt(string server)
        {
            var root = new Uri(server.TrimEnd('/') + "/");
            var ws = new UriBuilder(root) { Scheme = root.Scheme == "https" ? "wss" : "ws" }.Uri;
            Settings.APIServiceEndpoint = new Uri(root, "api/").ToString();
            Settings.AuthServiceEndpoint = new Uri(root, "auth/").ToString();
            Settings.WSSServiceEndpoint = new Uri(ws, "ws/").ToString();
            Settings.SpeechServiceEndpoint = ws.ToString().TrimEnd('/');
            Settings.ForumServiceEndpoint = new Uri(root, "forum/").ToString();
            GravatarService.BaseAddress = new Uri(root, "gravatar/").ToString();
        }

        /// <summary>
        /// What SplashActivity (InitEvents) and MainActivity.OnCreate do, on the main thread:
        /// push handler, version callbacks, exception hooks, launch options (with the data of the
        /// push that opened the app, if any), the app, then its start.
        /// </summary>
        public static App.App Run(string server, string notificationJson = null)
        {
            return MainThread.Invoke(() =>
            {
                PointAt(server);
                Notification.CurrentManager.Handler = new DroidNotificationHandler();

                var version = typeof(App.App).Assembly.GetName().Version;
                var versionName = $"{version.Major}.{version.Minor}.{version.Build}";
                Core.Application.Current.OnGetAppVersion = () => versionName;
                Core.Application.Current.OnGetAppBuildVersion = () => $"{versionName}.{version.Revision}";

                MainThread.UnhandledException += ex => Report(ex, "AppDomain.UnhandledException");
                AppDomain.CurrentDomain.UnhandledException += (sender, e) => Report(e.ExceptionObject as Exception, "AppDomain.UnhandledException");
                TaskScheduler.UnobservedTaskException += (sender, e) =>
                {
                    Exception ex = e.Exception.Flatten().InnerException;
                    for (; ex.InnerException != null; ex = ex.InnerException) ;
                    Core.Application.Current.PropagateException(ex, new Dictionary<string, string>
                    {
                        ["Kind"] = "TaskScheduler.UnobservedTaskException",
                        ["Source"] = e.Exception.Source,
                        ["ExceptionCount"] = e.Exception.Flatten().InnerExceptions.Count.ToString(),
                    });
                };

                try
                {
                    var options = new AppLaunchOptions();
                    if (!string.IsNullOrWhiteSpace(notificationJson))
                        options.SetNotificationData(PushNotification.FromJson(notificationJson).ExtraData?.Data);

                    var app = new App.App(options);
                    // As the platform does when a new main page is set: the modal pages above the old one go.
                    app.PropertyChanged += (sender, e) =>
                    {
                        if (e.PropertyName == nameof(app.MainPage))
                            while (app.MainPage.Navigation.ModalStack.Count > 0)
                                app.MainPage.Navigation.PopModalAsync(false);
                    };
                    app.SendStart();
                    return app;
                }
                catch (Exception ex)
                {
                    Report(ex, "Unmanaged Exception");
                    throw;
                }
            });
        }

        /// <summary>
        /// MainActivity's back policy: swallowed under a busy popup, and on the menu page with
        /// nothing above it.
        /// </summary>
        public static bool SwallowBack()
        {
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Any() && popups.FirstOrDefault() is BusyPopup)
                return true;

            var main = Xamarin.Forms.Application.Current.MainPage;
            return !popups.Any() && !main.Navigation.ModalStack.Any() && main is LeftMenuMasterDetailPage;
        }

        private static void Report(Exception exception, string kind)
        {
            Console.Error.WriteLine($"[{kind}] {exception?.Message}");
            Core.Application.Current.PropagateException(exception, new Dictionary<string, string> { ["Kind"] = kind });
        }
    }
}
