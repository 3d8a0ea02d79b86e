/*
 * Registers and unregisters the device with the API for notifications, returning null when
 * registration is unsuccessful.
 */
using System.Threading.Tasks;
using WelvaDex.Data.Api.Requests;
using WelvaDex.Data.Api.Requests.Device;
using WelvaDex.Data.Models;
using WelvaDex.Data.Source;

namespace WelvaDex.Data.Api.Services
{
	public class DeviceService : ServiceBase, IDeviceService
	{
		public async Task<DeviceRegistrationResult> RegisterDevice(string registrationId, string deviceToken, PlatformKind platform, string manufacturer, string model, string operatingSystem)
		{
			// Spaces are removed from the token before sending, so "ab cd" is sent as "abcd". A
			// null deviceToken throws here.
			var response = await PutAsync<DeviceRegistrationRequest, DeviceRegistrationResult>("device/register", 
				new DeviceRegistrationRequest
				{
					RegistrationId = registrationId,
					Handle = deviceToken.Replace(" ", ""),
					Platform = platform,
					Manufacturer = manufacturer,
					Model = model,
					OS = operatingSystem
				}).ConfigureAwait(false);
			if (response.IsSuccess)
				return response.Data;
			return null;
		}

		/// <summary>
		/// The id is appended to the path as is, and the delete response is not examined.
		/// </summary>
		public async Task UnregisterDevice(string registrationId)
		{
			await DeleteAsync("device/register/" + registrationId);
		}
	}
}
