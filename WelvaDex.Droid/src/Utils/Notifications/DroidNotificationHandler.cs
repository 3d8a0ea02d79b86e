/*
 * Implements the notification handler interface with empty methods, so errors, opened
 * notifications and received notifications are ignored on Android.
 */
using WelvaDex.Core.Push;
using WelvaDex.Core.Utils.Notifications;

namespace WelvaDex.Droid.Utils.Notifications
{
    public class DroidNotificationHandler : INotificationHandler
    {
        public void OnError(string error)
        {
        }

        public void OnOpened(NotificationResponse response)
        {
        }

        public void OnReceived(NotificationBase notification)
        {
        }
    }
}
