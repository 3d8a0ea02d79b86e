/*
 * Resolves the platform IImageLuminance implementation through the Xamarin.Forms
 * DependencyService.
 */
using Xamarin.Forms;

namespace WelvaDex.Core.Utils.Helpers
{
	public static class ImageLuminanceFactory
	{
		public static IImageLuminance Get()
		{
			return DependencyService.Get<IImageLuminance>();
		}
	}
}
