/*
 * Immutable event data carrying one NotificationBase, set once by the constructor and exposed
 * read-only.
 */
using System;
using WelvaDex.Core.Utils.Notifications;

namespace WelvaDex.Core.Push.Events
{
    public class NotificationEventArgs : EventArgs
    {
        public NotificationBase Notification { get; }

        public NotificationEventArgs(NotificationBase notification)
        {
            Notification = notification;
        }
    }
}
