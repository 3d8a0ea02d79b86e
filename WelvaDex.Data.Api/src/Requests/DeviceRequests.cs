using WelvaDex.Data.Models;

namespace WelvaDex.Data.Api.Requests.Device
{
    /// <summary>
    /// Form body of a push registration. An empty RegistrationId asks for a new registration.
    /// </summary>
    public class DeviceRegistrationRequest
    {
        public string RegistrationId { get; set; }
        /// <summary>
        /// Push token of the device.
        /// </summary>
        public string Handle { get; set; }
        public PlatformKind Platform { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string OS { get; set; }
    }
}
