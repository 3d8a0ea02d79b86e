/*
 * String constants for notification messages under the notification prefix. Push-related values
 * add a push segment, and the list refresh adds a refresh segment.
 */
namespace WelvaDex.App.Messaging.Notifications
{
    public static class Constants
    {
        public const string NEW_PUSH_NOTIFICATION_MESSAGE = "notification.push.received";
        public const string OPENED_PUSH_NOTIFICATION_MESSAGE = "notification.push.opened";
        public const string PUSH_NOTIFICATION_READ_MESSAGE = "notification.push.allRead";
        public const string REFRESH_NOTIFICATIONS_LIST_MESSAGE = "notification.refresh.list";
        public const string NOTIFICATION_READ = "notification.setReadAndSaveCache";
        public const string DELETE_NOTIFICATION_MESSAGE = "notification.deleteFromListAndCache";
    }
}
