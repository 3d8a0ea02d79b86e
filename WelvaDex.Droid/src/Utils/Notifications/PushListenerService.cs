/*
 * Receives Firebase push messages and routes each one by app state. In the background,
 * SendNotification posts a tray notification whose tap reopens MainActivity with the payload
 * attached as extras; in the foreground, the message becomes a GCMNotification and goes to
 * DroidNotification.OnNewNotification. Tray notifications need both a title and a body.
 */
using Android.App;
using Android.Content;
using Android.OS;
using WelvaDex.Droid.Utils.Notifications.Models;
using Firebase.Messaging;
using AndroidApp = Android.App.Application;
using AndroidX = Android.Support.V4.App;

namespace WelvaDex.Droid.Utils.Notifications
{
    /// <summary>
    /// The Service attribute and the MESSAGING_EVENT intent filter register this class in the
    /// manifest, so Firebase delivers incoming messages to it.
    /// </summary>
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class PushListenerService : FirebaseMessagingService
    {
        private const string TAG = "PushListenerService";

        public const string NOTIF_CHANNEL_ID = "WelvaDex_Notification_Channel";

        public const string CHANNEL_NAME = "WelvaDex";

        public override void OnMessageReceived(RemoteMessage message)
        {
            // When no MainActivity exists, the app counts as in the background, so the message
            // goes to the tray instead of the in-app path.
            var inForeground = MainActivity.Current?.IsAppInForground ?? false;
            if (!inForeground)
            {
                SendNotification(message);
            }
            else
            {
                var notification = GCMNotification.FromRemoteMessage(message);
                if (notification == null)
                {
                    return;
                }

                // Foreground messages skip the title and body check done in SendNotification, so
                // data-only messages still reach the in-app path.
                DroidNotification.OnNewNotification(notification);
            }
        }

        private void SendNotification(RemoteMessage notification)
        {
            string title = notification.Data.ContainsKey("title") ? notification.Data["title"] : null;
            string body = notification.Data.ContainsKey("body") ? notification.Data["body"] : null;
            // Messages without a non-blank title and body stop here, so data-only messages never
            // reach the tray.
            if (string.IsNullOrWhiteSpace(title) || string.IsNullOrWhiteSpace(body))
            {
                return;
            }

            var intent = new Intent(ApplicationContext, typeof(MainActivity));
            // The raw talsavex payload, title and body travel on the intent so MainActivity can rebuild
            // the notification when it is tapped.
            if (notification.Data.ContainsKey("talsavex"))
            {
                var data = notification.Data["talsavex"].ToString();
                intent.PutExtra("talsavexNotificationData", data);
                intent.PutExtra("talsavexNotificationTitle", title);
                intent.PutExtra("talsavexNotificationBody", body);
            }
            
            // SingleTop with ClearTop brings an existing MainActivity to the front, removing
            // activities above it, and delivers the intent to that instance instead of starting a
            // new one.
            intent.AddFlags(ActivityFlags.SingleTop | ActivityFlags.ClearTop);
            // Request code 0 with UpdateCurrent reuses one PendingIntent and replaces its extras
            // with this message's, so tapping the tray notification opens with the most recent
            // payload.
            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.UpdateCurrent);

            // The channel id is the literal WelvaDexFCMNotifications; on Android 8.0 and later a
            // notification appears only if a channel with that id exists.
            var notificationBuilder = new AndroidX.NotificationCompat.Builder(this, "WelvaDexFCMNotifications")
                                          .SetSmallIcon(Resource.Drawable.ic_launcher)
                                          .SetContentTitle(title)
                                          .SetContentText(body)
                                          .SetAutoCancel(true)
                                          .SetContentIntent(pendingIntent);
            // Below API 26 the priority is Max; from API 26 the value of High importance is passed
            // to SetPriority instead.
            notificationBuilder.SetPriority((int)Build.VERSION.SdkInt < 26 ? (int)NotificationPriority.Max : (int)NotificationImportance.High);
            var notificationManager = AndroidX.NotificationManagerCompat.From(this);
            // With the fixed id 100, each new tray notification replaces the previous one instead
            // of stacking.
            notificationManager.Notify(100, notificationBuilder.Build());
        }
    }
}
