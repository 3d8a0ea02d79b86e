/*
 * Resolves the platform IFileSystem implementation through the Xamarin.Forms DependencyService.
 */
using Xamarin.Forms;

namespace WelvaDex.Core.Utils.IO
{
	public class FileSystemFactory
	{
		public static IFileSystem Get()
		{
			return DependencyService.Get<IFileSystem>();
		}
	}
}
