/*
 * Implements the Android push notification manager. Event subscriptions are kept in static fields,
 * so the static entry points can raise them with Notification.CurrentManager as the sender.
 * Initialize has to run before RegisterAsync: it stores the context that the Play Services check
 * reads, installs a handler and creates the notification channel. RegisterAsync forwards the
 * Firebase token through the token-refresh event. Unregister deletes the instance ID in the
 * background and then raises the unregister event.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using System;
using System.Threading.Tasks;
using Firebase.Messaging;
using Firebase.Iid;
using WelvaDex.Core;
using WelvaDex.Core.Push;
using WelvaDex.Core.Utils.Notifications;
using WelvaDex.Droid.Utils.Notifications.Models;
using Android.Gms.Common;
using Android.Util;
using WelvaDex.Core.Push.Events;
using System.Reflection;
using System.Runtime.CompilerServices;
using Notification = WelvaDex.Core.Push.Notification;

namespace WelvaDex.Droid.Utils.Notifications
{
    public class DroidNotification : INotificationManager
    {
        Context currentContext;

        /// <summary>
        /// These are static, so every instance shares one set of subscribers and the static methods
        /// below can raise them without an instance.
        /// </summary>
        static NotificationDataEventHandler onNotificationReceived;
        static NotificationDataEventHandler onNotificationDeleted;
        static NotificationErrorEventHandler onNotificationError;
        static NotificationResponseEventHandler onNotificationOpened;
        static NotificationTokenEventHandler onDeviceTokenRefresh;
        static NotificationUnregisterDeviceEventHandler onUnregisterDevice;

        /// <summary>
        /// These names are looked up by Java reflection on AppOpsManager, so they must match the
        /// Java member names exactly.
        /// </summary>
        private const string CHECK_OP_NO_THROW = "checkOpNoThrow";
        private const string OP_POST_NOTIFICATION = "OP_POST_NOTIFICATION";

        /// <summary>
        /// Notifications must be posted with this same id to land on the channel created in
        /// CreateNotificationChannel.
        /// </summary>
        public const string NOTIFICATION_CHANNEL = "WelvaDexFCMNotifications";

        public string DeviceToken { get => Settings.DevicePushToken; }
        public string AzureInstallationToken => Settings.AzureRegistrationId;
        public INotificationHandler Handler { get; set; }

        public event NotificationDataEventHandler OnNotificationReceived
        {
            add => onNotificationReceived += value;
            remove => onNotificationReceived -= value;
        }
        public event NotificationDataEventHandler OnNotificationDeleted
        {
            add => onNotificationDeleted += value;
            remove => onNotificationDeleted -= value;
        }
        public event NotificationErrorEventHandler OnNotificationError
        {
            add => onNotificationError += value;
            remove => onNotificationError -= value;
        }
        public event NotificationResponseEventHandler OnNotificationOpened
        {
            add => onNotificationOpened += value;
            remove => onNotificationOpened -= value;
        }
        public event NotificationTokenEventHandler OnDeviceTokenRefresh
        {
            add => onDeviceTokenRefresh += value;
            remove => onDeviceTokenRefresh -= value;
        }

        public event NotificationUnregisterDeviceEventHandler OnUnregisterDevice
        {
            add => onUnregisterDevice += value;
            remove => onUnregisterDevice -= value;
        }

        /// <summary>
        /// Calls the hidden checkOpNoThrow through reflection, passing the post-notification op
        /// code, the app uid and the package name. Nothing here is actually asynchronous; the
        /// result is wrapped with Task.FromResult.
        /// </summary>
        public async Task<bool> IsPushEnabledAsync()
        {
            var context = Application.Context;

            var appOps = (AppOpsManager)context.GetSystemService(Context.AppOpsService);
            ApplicationInfo appInfo = context.ApplicationInfo;
            String pkg = context.ApplicationContext.PackageName;
            int uid = appInfo.Uid;

            try
            {
                Java.Lang.Class appOpsClass = Java.Lang.Class.ForName("android.app.AppOpsManager");
                Java.Lang.Reflect.Method checkOpNoThrowMethod = appOpsClass.GetMethod(CHECK_OP_NO_THROW, Java.Lang.Integer.Type, Java.Lang.Integer.Type, new Java.Lang.String().Class);
                Java.Lang.Reflect.Field opPostNotificationValue = appOpsClass.GetDeclaredField(OP_POST_NOTIFICATION);

                // The field is static, so GetInt ignores its argument and returns the op code
                // constant.
                int value = (int)opPostNotificationValue.GetInt(Java.Lang.Integer.Type);
                int result = (int)checkOpNoThrowMethod.Invoke(appOps, value, uid, pkg);

                // A mode of 0 means allowed. Any other mode, such as ignored, makes this report
                // false.
                return await Task.FromResult(result == 0);
            }
            catch (Exception)
            {
                // If any reflection step fails, for example because the method or field is absent,
                // push is assumed to be enabled.
                return await Task.FromResult(true);
            }
        }

        public static void Initialize(Context context) => Initialize(context, null);

        /// <summary>
        /// The context is stored on the shared CurrentManager, not on this instance. A null handler
        /// is replaced with a DroidNotificationHandler.
        /// </summary>
        public static void Initialize(Context context, INotificationHandler handler)
        {
            (Notification.CurrentManager as DroidNotification).currentContext = context;
            Notification.CurrentManager.Handler = handler ?? new DroidNotificationHandler();
            CreateNotificationChannel(context);
        }

        /// <summary>
        /// If Play Services is unavailable, this returns without raising any event.
        /// </summary>
        public async Task RegisterAsync()
        {
            if (!IsPlayServicesAvailable())
            {
                return;
            }

            // Whatever value Token holds, including null, is logged and forwarded unchanged.
            string token = FirebaseInstanceId.Instance.Token;

            Log.Info("DroidNotification", "Registration token : '" + token + "'");

            RegisterRemoteNotification(token);

            await Task.FromResult(true);
        }

        private bool IsPlayServicesAvailable()
        {
            // This reads the context stored by Initialize.
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(currentContext);

            return resultCode == ConnectionResult.Success;
        }

        public void Unregister()
        {
            try
            {
                // ContinueWith has no options, so the unregister event fires whether the deletion
                // succeeds or faults. The catch below only sees exceptions thrown while the task
                // is being scheduled.
                Task.Run(() => FirebaseInstanceId.Instance?.DeleteInstanceId()).ContinueWith(t => onUnregisterDevice?.Invoke(Notification.CurrentManager, new UnregisterDeviceEventArgs()));
            }
            catch (Exception e)
            {
                e.ToString();
            }
        }

        /// <summary>
        /// RegisterAsync uses this to publish the initial token to the token-refresh subscribers.
        /// </summary>
        public static void RegisterRemoteNotification(string token)
        {
            onDeviceTokenRefresh?.Invoke(Notification.CurrentManager, new TokenEventArgs(token));
        }

        public static void OnNewNotification(NotificationBase notification)
        {
            onNotificationReceived?.Invoke(Notification.CurrentManager, new NotificationEventArgs(notification));
        }
        /// <summary>
        /// The payload is rebuilt by GCMNotification.FromValues. The time passed along is the local
        /// DateTime.Now formatted as a string.
        /// </summary>
        public static void OnOpenNotification(string title, string body, string serilizedData)
        {
            onNotificationOpened?.Invoke(Notification.CurrentManager, new ReponseEventArgs(GCMNotification.FromValues(title, body, serilizedData), DateTime.Now.ToString()));
        }

        /// <summary>
        /// Channels exist only from Android 8.0 (API 26), so older versions return early. Calling
        /// this again with the same id does not create a second channel.
        /// </summary>
        public static void CreateNotificationChannel(Context currentContext)
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }

            var channel = new NotificationChannel(NOTIFICATION_CHANNEL, "FCM Notifications", NotificationImportance.High)
            {
                Description = "Notification channel for WelvaDex"
            };

            NotificationManager notificationManager = currentContext.GetSystemService(Context.NotificationService) as NotificationManager;

            notificationManager.CreateNotificationChannel(channel);
        }
    }

    /// <summary>
    /// This service is registered for the instance-ID event but adds no overrides, so only the base
    /// FirebaseInstanceIdService behaviour runs.
    /// </summary>
    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class PushRegistrationIntentService : FirebaseInstanceIdService
    {
        const string TAG = "PushRegistrationIntentService";
    }
}
