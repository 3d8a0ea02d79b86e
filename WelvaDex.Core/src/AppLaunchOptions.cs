/*
 * Holds what a launch needs: notification data, either passed in directly or parsed from a
 * serialized string, plus first-launch and reconnect flags read live from the shared Application
 * instance.
 */
using WelvaDex.Core.History;
using WelvaDex.Core.Utils.Notifications.Data;

namespace WelvaDex.Core
{
    public class AppLaunchOptions
    {
        public TalsaVexData NotificationData { get; private set; }

        public bool IsFirstLaunch => Application.Current.IsFirstLaunch;

        public bool CanReconnectUser => Application.Current.CanReconnectUser;

        public void SetNotificationData(TalsaVexData notificationData)
        {
            NotificationData = notificationData;
        }

        public void SetNotificationData(string talsavexData)
        {
            NotificationData = TalsaVexData.FromSerializedValue(talsavexData);
        }
    }
}
