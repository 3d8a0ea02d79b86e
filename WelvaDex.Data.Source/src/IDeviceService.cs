/*
 * Registers a device by registration id, token, platform and hardware details; unregisters it by
 * that registration id.
 */
using System.Threading.Tasks;
using WelvaDex.Data.Models;

namespace WelvaDex.Data.Source
{
    public interface IDeviceService : ISource
    {
        Task<DeviceRegistrationResult> RegisterDevice(string registrationId, string deviceToken, PlatformKind platform, string manufacturer, string model, string operatingSystem);

        Task UnregisterDevice(string registrationId);
    }
}
