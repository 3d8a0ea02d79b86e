namespace WelvaDex.App.Messaging.Notifications
{
    /// <summary>
    /// Sent with NOTIFICATION_READ once a notification is read.
    /// </summary>
    public class NotificationReadArgs
    {
        public long NotificationId { get; set; }
        public long TopicId { get; set; }
        public long GroupId { get; set; }
    }
}
