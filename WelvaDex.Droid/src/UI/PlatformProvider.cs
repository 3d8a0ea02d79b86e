/*
 * Gives NGraphics its Android platform, creating a new AndroidPlatform on each call.
 */
using WelvaDex.Core.UI;
using NGraphics;

namespace WelvaDex.Droid.UI
{
    public class PlatformProvider : IPlatformProvider
    {
        public IPlatform GetPlatform()
        {
            return new AndroidPlatform();
        }
    }
}
