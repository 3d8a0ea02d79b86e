/*
 * Contract for push registration. It exposes the device token, the Azure installation token and an
 * assignable handler, and raises events for received, deleted, opened and failed notifications,
 * token refresh and unregistration. IsPushEnabledAsync and RegisterAsync are asynchronous, while
 * Unregister is not.
 */
using System.Threading.Tasks;
using WelvaDex.Core.Push.Events;

namespace WelvaDex.Core.Push
{
    public interface INotificationManager
    {
        string DeviceToken { get; }

        string AzureInstallationToken { get; }

        INotificationHandler Handler { get; set; }

        event NotificationDataEventHandler OnNotificationReceived;

        event NotificationDataEventHandler OnNotificationDeleted;

        event NotificationErrorEventHandler OnNotificationError;

        event NotificationResponseEventHandler OnNotificationOpened;

        event NotificationTokenEventHandler OnDeviceTokenRefresh;

        event NotificationUnregisterDeviceEventHandler OnUnregisterDevice;

	    Task<bool> IsPushEnabledAsync();
	    
        Task RegisterAsync();

        void Unregister();
    }
}
