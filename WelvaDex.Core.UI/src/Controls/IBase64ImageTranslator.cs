/*
 * Contract for turning a base64 string into an NGraphics IImage avatar.
 */
using NGraphics;

namespace WelvaDex.Core.UI.Controls
{
	public interface IBase64ImageTranslator
	{
		IImage GetAvatarFromBase64string(string base64);
	}
}
