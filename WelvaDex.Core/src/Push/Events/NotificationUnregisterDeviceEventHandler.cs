/*
 * Delegate for device unregistration, taking the raising object and UnregisterDeviceEventArgs.
 */
namespace WelvaDex.Core.Push.Events
{
    public delegate void NotificationUnregisterDeviceEventHandler(object source, UnregisterDeviceEventArgs e);
}
