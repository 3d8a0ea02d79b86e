/*
 * Returns the IMessagingService registered with the Xamarin.Forms DependencyService.
 */
using Xamarin.Forms;

namespace WelvaDex.Core.Utils
{
	public static class MessagingServiceFactory
	{
		public static IMessagingService Current => DependencyService.Get<IMessagingService>();
	}
}
