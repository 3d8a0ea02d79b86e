/*
 * Contract for obtaining an NGraphics IPlatform from an implementing provider.
 */
using NGraphics;

namespace WelvaDex.Core.UI
{
	public interface IPlatformProvider
	{
		IPlatform GetPlatform();
	}
}
