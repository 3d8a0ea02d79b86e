/*
 * Contract for reacting to push notifications: when one is received, when the user opens one, and
 * when an error occurs.
 */
using WelvaDex.Core.Utils.Notifications;

namespace WelvaDex.Core.Push
{
    public interface INotificationHandler
    {
        void OnReceived(NotificationBase notification);
        void OnOpened(NotificationResponse response);
        void OnError(string error);
    }
}
