/*
 * Lets the platform save image bytes to the gallery under a given file name.
 */
using System.Threading.Tasks;

namespace WelvaDex.Core.Utils.Files
{
	public interface IImageSourceToGallery
	{
		Task SaveImageToGalleryAsync(byte[] bytes, string fileName);
	}
}
