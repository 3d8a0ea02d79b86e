/*
 * Registers and unregisters this device for push delivery with the data service. Registration adds
 * the platform kind and the manufacturer, model and system name read from the device.
 */
using System;
using System.Threading.Tasks;
using WelvaDex.Core.Utils.Device;
using WelvaDex.Data.Models;
using WelvaDex.Data.Source;
using Xamarin.Forms;

namespace WelvaDex.App.Services
{
    public class DeviceService : ServiceBase<IDeviceService>, WelvaDex.App.Services.Interfaces.IDeviceService
    {
        public async Task<DeviceRegistrationResult> RegisterDevice(string deviceToken)
        {
            // A first registration has no existing id, so null is passed as the registration id.
            return await RegisterDevice(null, deviceToken);
        }

        public async Task<DeviceRegistrationResult> RegisterDevice(string registrationId, string deviceToken)
        {
            try
            {
                var deviceInfos = DeviceInfosFactory.Get();
                // Any failure, including reading the device infos, yields null instead of an
                // exception.
                return await service.RegisterDevice(registrationId, deviceToken, getPlatformKind(), deviceInfos.GetManufacturer(), deviceInfos.GetModel(), deviceInfos.GetSystemName()).ConfigureAwait(false);
            }
            catch (Exception) { return null; }
        }

        public async Task UnregisterDevice(string registrationId)
        {
            try
            {
                // Errors are swallowed, so the caller gets no sign that unregistering failed.
                await service.UnregisterDevice(registrationId);
            }
            catch { }
        }

        private PlatformKind getPlatformKind()
        {
            // Android maps to gcm, iOS maps to apns, and every other platform maps to none.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return PlatformKind.gcm;
                case Device.iOS:
                    return PlatformKind.apns;
                default:
                    return PlatformKind.none;
            }
        }
    }
}
