/*
 * Resolves the platform IInternalNotification via DependencyService, which gives null when none is
 * registered.
 */
using Xamarin.Forms;

namespace WelvaDex.Core.UI.Messaging
{
	public class InternalNotificationFactory
	{
		public static IInternalNotification Get()
		{
			return DependencyService.Get<IInternalNotification>();
		}
	}
}
