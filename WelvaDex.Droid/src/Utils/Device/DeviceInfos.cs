/*
 * Answers device queries from Android's Build constants and adds badge and clipboard helpers. A
 * badge is one low-importance notification under a fixed id and channel: SetBadgeCount posts or
 * replaces it with the new count, and ClearBadge cancels that same id. HasNotch reports false
 * without checking the device.
 */
using System;
using Android.App;
using AndroidX = Android.Support.V4.App;
using WelvaDex.Core.Utils.Device;
using AndroidOS = Android.OS;

namespace WelvaDex.Droid.Utils.Device
{
    public class DeviceInfos : IDeviceInfos
    {
        /// <summary>
        /// Shared by SetBadgeCount and ClearBadge, so a new count replaces the earlier badge
        /// notification instead of adding another.
        /// </summary>
        private const int BadgeNotificationId = Int32.MinValue;

        private const string BadgeChannelId = "badge";

        public string GetDeviceName()
        {
            return AndroidOS.Build.Host;
        }

        public string GetManufacturer()
        {
            return AndroidOS.Build.Manufacturer;
        }

        public string GetModel()
        {
            return AndroidOS.Build.Model;
        }

        public string GetSerialNumber()
        {
            return AndroidOS.Build.Serial;
        }

        public string GetSystemName()
        {
            return AndroidOS.Build.VERSION.BaseOs;
        }

        public string GetSystemVersion()
        {
            return AndroidOS.Build.VERSION.Release;
        }

        public bool HasNotch()
        {
            return false;
        }
        
        private NotificationManager GetNotificationManager()
        {
            return Application.Context.GetSystemService(Application.NotificationService) as NotificationManager;
        }

        public void ClearBadge()
        {
            var manager = GetNotificationManager();
            manager.Cancel(BadgeNotificationId);
        }

        public void SetBadgeCount(int count)
        {
            var content = $"You've {count} notification{(count > 1 ? "s" : "")}";
            var manager = GetNotificationManager();
            // Notification channels exist from Android 8.0 (API 26); creating the same channel id
            // again on each call updates the existing channel rather than adding one.
            if (AndroidOS.Build.VERSION.SdkInt >= AndroidOS.BuildVersionCodes.O)
            {
                manager.CreateNotificationChannel(new NotificationChannel(BadgeChannelId, "Badge", NotificationImportance.Low));
            }

            // SetNumber carries the count that launchers may show as a badge; auto-cancel removes
            // the notification when the user taps it.
            var builder = new AndroidX.NotificationCompat.Builder(Application.Context, BadgeChannelId)
                .SetSmallIcon(Resource.Drawable.ic_launcher)
                .SetNumber(count)
                .SetAutoCancel(true);

            manager.Notify(BadgeNotificationId, builder.Build());
        }

        public void CopyToClipboard(string message)
        {
            // Looks up the clipboard service by its string name and replaces the primary clip with
            // a plain-text clip holding the message.
            var clipboard = (Android.Content.ClipboardManager)MainActivity.Current.ApplicationContext.GetSystemService("clipboard");
            clipboard.PrimaryClip = Android.Content.ClipData.NewPlainText("Android Clipboard", message);
        }
    }
}
