/*
 * Declares async device registration from a device token, optionally with a registration id,
 * returning the result. Unregistration takes the registration id.
 */
using System.Threading.Tasks;
using WelvaDex.Data.Models;

namespace WelvaDex.App.Services.Interfaces
{
    public interface IDeviceService : IServiceBase
    {
        Task<DeviceRegistrationResult> RegisterDevice(string deviceToken);
        Task<DeviceRegistrationResult> RegisterDevice(string registrationId, string deviceToken);

        Task UnregisterDevice(string registrationId);
    }
}
