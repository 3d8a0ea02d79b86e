// Stands in for the Android device's push notifications (WelvaDex.Droid DroidNotification over Firebase): a device token, and pushes given at the console.
using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WelvaDex.Core;
using WelvaDex.Core.Push;
using WelvaDex.Core.Push.Events;
using WelvaDex.Core.Utils.Notifications;
using WelvaDex.Core.Utils.Notifications.Data;
using WelvaDex.Stubs.Android.Platform;

namespace WelvaDex.Stubs.Android.Devices
{
    public class PushNotifications : INotificationManager
    {
        public string DeviceToken => Settings.DevicePushToken;

        public string AzureInstallationToken => Settings.AzureRegistrationId;

        public INotificationHandler Handler { get; set; }

        public event NotificationDataEventHandler OnNotificationReceived;
        public event NotificationDataEventHandler OnNotificationDeleted;
        public event NotificationErrorEventHandler OnNotificationError;
        public event NotificationResponseEventHandler OnNotificationOpened;
        public event NotificationTokenEventHandler OnDeviceTokenRefresh;
        public event NotificationUnregisterDeviceEventHandler OnUnregisterDevice;

        public Task<bool> IsPushEnabledAsync() => Task.FromResult(true);

        /// <summary>
        /// Raises the token of this device: made once, kept in the data folder.
        /// </summary>
        public Task RegisterAsync()
        {
            var file = Path.Combine(Host.DataFolder, "push-token");
            if (!File.Exists(file))
                File.WriteAllText(file, "device-" + Guid.NewGuid().ToString("N"));

            var token = File.ReadAllText(file);
            Console.WriteLine($"[push] registered, token {token}");
            OnDeviceTokenRefresh?.Invoke(this, new TokenEventArgs(token));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Forgets the token, then raises the unregister event off the calling thread.
        /// </summary>
        public void Unregister()
        {
            File.Delete(Path.Combine(Host.DataFolder, "push-token"));
            Task.Run(() => OnUnregisterDevice?.Invoke(this, new UnregisterDeviceEventArgs()));
        }

        /// <summary>
        /// A push arriving while the app is in the foreground.
        /// </summary>
        public void Receive(NotificationBase notification)
            => OnNotificationReceived?.Invoke(this, new NotificationEventArgs(notification));

        /// <summary>
        /// The user tapping a push in the tray.
        /// </summary>
        public void Open(NotificationBase notification)
            => OnNotificationOpened?.Invoke(this, new ReponseEventArgs(notification, DateTime.Now.ToString()));
    }

    /// <summary>
    /// A push as Firebase hands it over: "title", "body" and "talsavex" (the app's data, JSON,
    /// given as a string or an object).
    /// </summary>
    public class PushNotification : NotificationBase
    {
        private string message;
        private string title;

        public override string Message => message;

        public override string Title => title;

        public override bool IsSilentNotification => ExtraData == null && string.IsNullOrWhiteSpace(Message) && string.IsNullOrWhiteSpace(Title);

        /// <summary>
        /// The "talsavex" value as the text Firebase carries.
        /// </summary>
        public string Data { get; private set; }

        public static PushNotification FromJson(string json)
        {
            var values = JObject.Parse(json);
            var data = values["talsavex"];
            var serialized = data == null || data.Type == JTokenType.Null ? null
                : data.Type == JTokenType.String ? (string)data : data.ToString(Formatting.None);
            return new PushNotification
            {
                title = (string)values["title"],
                message = (string)values["body"],
                Data = serialized,
                ExtraData = string.IsNullOrWhiteSpace(serialized) ? null : JsonConvert.DeserializeObject<TalsaVexDataWrapper>(serialized)
            };
        }
    }
}
