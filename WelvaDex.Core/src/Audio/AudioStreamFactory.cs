/*
 * Resolves the platform IStream through the Xamarin.Forms DependencyService, asking for the shared
 * global instance instead of a new one.
 */
using Xamarin.Forms;

namespace WelvaDex.Core.Audio
{
    public class AudioStreamFactory
    {
        public static IStream Get()
        {
            return DependencyService.Get<IStream>(DependencyFetchTarget.GlobalInstance);
        }
    }
}
