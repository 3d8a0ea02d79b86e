// Stands in for the Android device's information (WelvaDex.Droid DeviceInfos): this machine's OS, a badge and a clipboard the console shows.
using System;
using System.Runtime.InteropServices;
using WelvaDex.Core.Utils.Device;

namespace WelvaDex.Stubs.Android.Devices
{
    public class DeviceInfos : IDeviceInfos
    {
        public static string Clipboard { get; private set; }

        public static int BadgeCount { get; private set; }

        public string GetDeviceName() => Environment.MachineName;

        public string GetManufacturer() => "WelvaDex.Stubs";

        public string GetModel() => RuntimeInformation.OSArchitecture.ToString();

        public string GetSerialNumber() => Environment.MachineName;

        public string GetSystemName() => RuntimeInformation.OSDescription;

        public string GetSystemVersion() => Environment.OSVersion.Version.ToString();

        public bool HasNotch() => false;

        public void ClearBadge()
        {
            BadgeCount = 0;
            Console.WriteLine("[badge] cleared");
        }

        public void SetBadgeCount(int count)
        {
            BadgeCount = count;
            Console.WriteLine($"[badge] You've {count} notification{(count > 1 ? "s" : "")}");
        }

        public void CopyToClipboard(string message)
        {
            Clipboard = message;
            Console.WriteLine($"[clipboard] {message}");
        }
    }
}
