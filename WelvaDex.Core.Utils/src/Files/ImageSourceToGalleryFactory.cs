/*
 * Resolves the platform IImageSourceToGallery implementation through the Xamarin.Forms
 * DependencyService.
 */
using Xamarin.Forms;

namespace WelvaDex.Core.Utils.Files
{
	public class ImageSourceToGalleryFactory
	{
		public static IImageSourceToGallery Get()
		{
			return DependencyService.Get<IImageSourceToGallery>();
		}
	}
}
