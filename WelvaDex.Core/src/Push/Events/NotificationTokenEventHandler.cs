/*
 * Delegate for device token refresh, taking the raising object and TokenEventArgs.
 */
namespace WelvaDex.Core.Push.Events
{
    public delegate void NotificationTokenEventHandler(object source, TokenEventArgs e);
}
