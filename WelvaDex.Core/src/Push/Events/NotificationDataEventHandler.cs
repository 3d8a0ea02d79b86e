/*
 * Delegate for notification events, taking the raising object and NotificationEventArgs.
 */
namespace WelvaDex.Core.Push.Events
{
    public delegate void NotificationDataEventHandler(object source, NotificationEventArgs e);
}
