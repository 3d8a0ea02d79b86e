/*
 * Resolves the platform INotificationReader implementation through the Xamarin.Forms
 * DependencyService.
 */
using Xamarin.Forms;

namespace WelvaDex.Core.Utils.Notifications
{
	public class NotificationReaderFactory
	{
		public static INotificationReader Get()
		{
			return DependencyService.Get<INotificationReader>();
		}
	}
}
