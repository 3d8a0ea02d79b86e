/*
 * Launcher activity that shows the splash theme while it initializes Xamarin.Forms, the custom
 * effects and renderers, notifications, the app version getters and the global exception
 * reporting, and then starts MainActivity. The work runs on a thread-pool thread, and only the
 * StartActivity call goes back to the UI thread. NoHistory takes the splash out of the back stack
 * once MainActivity is shown.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using WelvaDex.Droid.UI.Effects;
using WelvaDex.Droid.Utils.Notifications;
using WelvaDex.App;
using Plugin.CurrentActivity;
using CarouselView.FormsPlugin.Android;
using FFImageLoading.Forms.Platform;
using FFImageLoading.Transformations;
using Rg.Plugins.Popup;
using Refractored.XamForms.PullToRefresh.Droid;
using NControl.Droid;
using System;
using System.Threading;
using FFImageLoading;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lottie.Forms.Droid;

namespace WelvaDex.Droid
{
    [Activity(Theme = "@style/WelvaDex.Launcher", MainLauncher = true, NoHistory = true, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class SplashActivity : Activity
    {
        static readonly string TAG = "X:" + typeof(SplashActivity).Name;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Log.Debug(TAG, "SplashActivity.OnCreate");
            // Queuing the work lets OnCreate return at once, so the splash theme stays drawn
            // during the slow setup.
            ThreadPool.QueueUserWorkItem(c => InvokeMainActivity(bundle));
        }

        private void InvokeMainActivity(Bundle bundle)
        {
            Log.Debug(TAG, "Performing some startup work that takes a bit of time.");

            var intent = new Intent(this, typeof(MainActivity));

            AndroidLongPressEffect.Init();
            AndroidClassicPressEffect.Init();
            AndroidTouchEffect.Init();
            CarouselViewRenderer.Init();

            // Forms is initialized with this activity and the saved bundle before the renderer
            // inits in InitComponents and before MainActivity is started.
            Xamarin.Forms.Forms.Init(this, bundle);

            InitComponents(bundle);
            InitEvents();
           
            // StartActivity is posted to the UI thread because InvokeMainActivity runs on a pool
            // thread.
            RunOnUiThread(() =>
            {
                StartActivity(intent);
            });
        }

        /// <summary>
        /// Empty, so Back does nothing while the splash is showing.
        /// </summary>
        public override void OnBackPressed() { }

        private void InitComponents(Bundle bundle)
        {
            CachedImageRenderer.Init(true);
            var test = new BlurredTransformation();
            NControlViewRenderer.Init();
            AnimationViewRenderer.Init();

            PullToRefreshLayoutRenderer.Init();
        }

        private void InitEvents()
        {
            // Relies on CrossCurrentActivity having been initialized in MainApplication.OnCreate
            // to provide the application context.
            var context = Plugin.CurrentActivity.CrossCurrentActivity.Current.AppContext;
            var pkgInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);

            DroidNotification.Initialize(context);

            // The package info is read once and captured, so both getters return the values from
            // launch. For example, VersionName "2.1" and VersionCode 45 give a build version of
            // "2.1.45".
            Core.Application.Current.OnGetAppVersion = () => pkgInfo.VersionName;
            Core.Application.Current.OnGetAppBuildVersion = () => $"{pkgInfo.VersionName}.{pkgInfo.VersionCode}";

            AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
            {
                // The as cast gives null when the thrown object is not an Exception; the Kind
                // entry tags the report with its source.
                Core.Application.Current.PropagateException(
                                                e.ExceptionObject as Exception,
                                                new Dictionary<string, string>
                                                {
                                                    ["Kind"] = "AppDomain.UnhandledException",
                                                });
            };

            TaskScheduler.UnobservedTaskException += (sender, e) =>
            {
                if (e.Exception != null)
                {
                    // Flatten merges nested AggregateExceptions, and the loop then follows the
                    // first inner exception's InnerException chain down to the deepest one, so
                    // only that root cause is reported. ExceptionCount records how many exceptions
                    // were flattened.
                    Exception ex = e.Exception.Flatten().InnerException;
                    for (; ex.InnerException != null; ex = ex.InnerException) ;
                    Core.Application.Current.PropagateException(
                                                ex,
                                                new Dictionary<string, string>
                                                {
                                                    ["Kind"] = "TaskScheduler.UnobservedTaskException",
                                                    ["Source"] = e.Exception.Source,
                                                    ["ExceptionCount"] = e.Exception.Flatten().InnerExceptions.Count.ToString(),
                                                });
                }
                else
                {
                    Core.Application.Current.PropagateException(
                                                e.Exception,
                                                 new Dictionary<string, string>
                                                 {
                                                     ["Kind"] = "TaskScheduler.UnobservedTaskException",
                                                     ["Source"] = e.Exception.Source,
                                                 });
                }               
            };
        }
    }
}
