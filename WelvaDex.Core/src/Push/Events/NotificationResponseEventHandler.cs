/*
 * Delegate for an opened notification, taking the raising object and ReponseEventArgs.
 */
namespace WelvaDex.Core.Push.Events
{
    public delegate void NotificationResponseEventHandler(object source, ReponseEventArgs e);
}
