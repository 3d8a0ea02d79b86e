using System.Threading.Tasks;
using Xamarin.Forms;

namespace WelvaDex.Core.Utils.Helpers
{
	public enum Luminance
	{
		Light,
		Dark
	}

	public interface IImageLuminance
	{
		Task<Luminance> GetImageLuminanceAsync(ImageSource image);
	}
}
