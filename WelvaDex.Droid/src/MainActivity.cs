/*
 * Hosts the Xamarin.Forms app on Android. On creation it sets layout resources and platform
 * services, copies push-notification extras from the launching intent into launch options, and
 * loads the shared App. While running, it sends sign-in activity results to the Google or Facebook
 * handler, passes permission results to the permissions plugin and hands later notification taps
 * to the notification helper. It also filters back presses and tracks whether the app is in the
 * foreground. A static Current reference lets other code reach the activity.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using FFImageLoading;
using Firebase;
using Plugin.Permissions;
using Rg.Plugins.Popup;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using WelvaDex.App;
using WelvaDex.App.Popups;
using WelvaDex.App.Views.Menu;
using WelvaDex.Core;
using WelvaDex.Core.Resources;
using WelvaDex.Core.Utils.Auth;

namespace WelvaDex.Droid
{
    using Utils.Notifications;
    using Utils.Notifications.Models;

    [Activity(Icon = "@drawable/ic_launcher", Theme = "@style/WelvaDex.Base",
        ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// Assigned in OnCreate before base.OnCreate runs, so it refers to the latest created
        /// instance.
        /// </summary>
        public static MainActivity Current { get; private set; }
        public UI.Keyboard.IKeyboardService KeyboardService { get; private set; }
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Request code 1 is taken as the Google sign-in result. Every other code goes to the
            // Facebook callback manager.
            if (requestCode != 1)
            {
                var facebookSignInManager = DependencyService.Get<IFacebookSignInManager>(DependencyFetchTarget.GlobalInstance);

                // With no Facebook manager registered, the result is dropped. The cast below
                // expects the registered instance to be a FacebookSignInManager.
                if (facebookSignInManager == null)
                {
                    return;
                }

                (facebookSignInManager as FacebookSignInManager).callbackManager.OnActivityResult(requestCode, (int)resultCode, data);
            }
            else
            {
                var googleSignInResult = Android.Gms.Auth.Api.Auth.GoogleSignInApi.GetSignInResultFromIntent(data);

                GoogleSignInManager.Instance.OnAuthCompleted(googleSignInResult);
            }
        }
        /// <summary>
        /// With SingleTop launch mode, a notification tap while this activity is on top arrives
        /// here instead of in OnCreate. The three extras read at launch are passed on even when
        /// they are missing and read as null.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            if (intent == null)
            {
                return;
            }
            var notificationData = intent.GetStringExtra("talsavexNotificationData");
            var notificationTitle = intent.GetStringExtra("talsavexNotificationTitle");
            var notificaationBody = intent.GetStringExtra("talsavexNotificationBody");
            DroidNotification.OnOpenNotification(notificationTitle, notificaationBody, notificationData);
        }
        public override void OnBackPressed()
        {
            var hasPopupPages = PopupNavigation.Instance.PopupStack.Any();
            var hasModalPage = Xamarin.Forms.Application.Current.MainPage.Navigation.ModalStack.Any();

            // Back is swallowed while a BusyPopup is first in the popup stack, so the user cannot
            // dismiss it.
            if (hasPopupPages && PopupNavigation.Instance.PopupStack.FirstOrDefault() is BusyPopup)
            {
                return;
            }

            // On the master-detail root with no popups or modal pages, back is ignored instead of
            // closing the activity.
            if (!hasPopupPages && !hasModalPage && Xamarin.Forms.Application.Current.MainPage is LeftMenuMasterDetailPage)
            {
                return;
            }

            base.OnBackPressed();
        }
        /// <summary>
        /// Set false in OnPause and true in OnResume.
        /// </summary>
        public bool IsAppInForground { get; private set; }
        protected override void OnPause()
        {
            base.OnPause();
            IsAppInForground = false;
        }
        protected override void OnResume()
        {
            base.OnResume();
            IsAppInForground = true;
        }
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            // These layouts must be set before base.OnCreate inflates the Forms toolbar and tabs.
            FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;
            FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;

            Current = this;

            try
            {
                base.OnCreate(bundle);

                var appLaunchOptions = new AppLaunchOptions();

                var notificationData = this.Intent.GetStringExtra("talsavexNotificationData");

                // Title and body are read only when the data extra is non-blank. Otherwise the
                // launch options carry no notification.
                if (!string.IsNullOrWhiteSpace(notificationData))
                {
                    var gcmNotification = GCMNotification.FromValues(
                        this.Intent.GetStringExtra("talsavexNotificationTitle"),
                        this.Intent.GetStringExtra("talsavexNotificationBody"),
                        notificationData);

                    Android.Util.Log.WriteLine(Android.Util.LogPriority.Debug, "Extra", gcmNotification.ExtraData.Data.ToString());

                    appLaunchOptions.SetNotificationData(gcmNotification.ExtraData.Data);
                }

                KeyboardService = new UI.Keyboard.KeyboardService(this);

                // Firebase and the popup library are initialised before LoadApplication, so the
                // shared app can use them from its constructor.
                FirebaseApp.InitializeApp(this);
                Popup.Init(this, bundle);
                LoadApplication(new App.App(appLaunchOptions));
            }
            catch (Exception ex)
            {
                // Any setup failure is reported through the core application rather than rethrown,
                // so the activity can stay open without a loaded app.
                Core.Application.Current.PropagateException(ex, new Dictionary<string, string>()
                {
                    ["Kind"] = "Unmanaged Exception"
                });
            }
        }

        public override void OnTrimMemory([GeneratedEnum] TrimMemory level)
        {
            // At every trim level, the image memory cache is cleared and a forced full garbage
            // collection runs.
            ImageService.Instance.InvalidateMemoryCache();
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
            base.OnTrimMemory(level);
        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // The plugin must receive the result so it can complete its pending permission
            // request.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
