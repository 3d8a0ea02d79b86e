/*
 * Fetches the platform's registered ILocalize implementation through the Xamarin.Forms
 * DependencyService.
 */
namespace WelvaDex.Core.Translate
{
    public class LocalizeFactory
    {
        public static ILocalize Get()
        {
            return Xamarin.Forms.DependencyService.Get<ILocalize>();
        }
    }
}
