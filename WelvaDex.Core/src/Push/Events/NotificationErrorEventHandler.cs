/*
 * Delegate for notification errors, plus ErrorKind, which lists failure categories with unknown as
 * the zero default.
 */
namespace WelvaDex.Core.Push.Events
{
    public delegate void NotificationErrorEventHandler(object source, ErrorEventArgs e);

    public enum ErrorKind
    {
        unknown = 0,

        permissionDenied = 1,

        registrationFailed = 2,

        unregistrationFailed = 3,
    }
}
