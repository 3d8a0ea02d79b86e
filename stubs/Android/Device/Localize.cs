// Stands in for the Android device's locale (ILocalize, which WelvaDex.Droid lacks): the culture of this machine.
using System.Globalization;
using System.Threading;
using WelvaDex.Core.Translate;

namespace WelvaDex.Stubs.Android.Devices
{
    public class Localize : ILocalize
    {
        public CultureInfo GetPhoneCulture() => CultureInfo.CurrentUICulture;

        public void SetLocale(CultureInfo culture)
        {
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
        }
    }
}
