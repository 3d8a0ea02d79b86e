// Stands in for the Android device's wake lock (WelvaDex.Droid DeviceSleep): remembers whether the screen is kept on.
using System;
using WelvaDex.Core.Utils.Device;

namespace WelvaDex.Stubs.Android.Devices
{
    public class DeviceSleep : IDeviceSleep
    {
        public static bool KeptAwake { get; private set; }

        public void PreventSleep(bool prevent)
        {
            if (KeptAwake == prevent)
                return;

            KeptAwake = prevent;
            Console.WriteLine(prevent ? "[screen] kept on" : "[screen] may sleep");
        }
    }
}
