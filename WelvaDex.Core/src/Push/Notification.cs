using System;
using WelvaDex.Core.Utils.Notifications;
using Xamarin.Forms;

namespace WelvaDex.Core.Push
{

	/// <summary>
	/// Notification.
	/// </summary>
	public class Notification
	{
        public const string PUSH_DEVICE_TOKEN_KEY = "PushDeviceToken";
        public const string AZURE_REGISTRATION_ID_KEY = "AzurPushRegistrationId";

        /// <summary>
        /// Volatile so a manager resolved on one thread is seen by others; two threads may still
        /// both resolve it once.
        /// </summary>
        private static volatile INotificationManager manager;
		/// <summary>
		/// Resolved lazily through the Xamarin.Forms DependencyService on first access; if no
		/// implementation is registered it stays null and is looked up again on each call.
		/// </summary>
		public static INotificationManager CurrentManager
		{
			get
			{
				if (manager == null)
				{
					manager = DependencyService.Get<INotificationManager>();
				}
				return manager;
			}
		}
	}

}

namespace WelvaDex.Core.Push
{
    /// <summary>
    /// Pairs a notification with the identifier of the action the user responded with; the
    /// identifier defaults to an empty string.
    /// </summary>
    public class NotificationResponse
    {
        public NotificationBase Notification { get; }

        public string Identifier { get; }

        public NotificationResponse(NotificationBase notification, string identifier = "")
        {
            Notification = notification;
            Identifier = identifier;
        }
    }
}

namespace WelvaDex.Core.Push
{
    public class PushRegistrationResult
    {
        /// <summary>
        /// Gets or sets the azure registration identifier.
        /// </summary>
        /// <value>The azure registration identifier.</value>
        public string AzureRegistrationId { get; set; }
    
        /// <summary>
        /// Gets or sets the token.
        /// </summary>
        /// <value>The token.</value>
        public string Token { get; set; }


        /// <summary>
        /// Gets or sets the registration callback.
        /// </summary>
        /// <value>The registration callback.</value>
        public Action<string> RegistrationCallback { get; set; }
    }
}
