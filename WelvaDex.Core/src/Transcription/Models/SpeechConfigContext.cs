/*
 * Describes the client to the speech service as a JSON object with system, os and device sections,
 * whose key names come from the JsonProperty attributes. Only the os section takes caller data:
 * the constructor passes the device string as the platform, plus the system name and version. The
 * system and device sections return constant strings from getter-only properties, so every context
 * serializes the same values there.
 */
using Newtonsoft.Json;

namespace WelvaDex.Core.Transcription.Models
{
    public class SpeechConfigContext
    {
        [JsonProperty("system")]
        public SpeechConfigSystem System { get; private set; }
        [JsonProperty("os")]
        public SpeechConfigOperatingSystem OS { get; private set; }
        [JsonProperty("device")]
        public SpeechConfigDevice Device { get; private set; }

        public SpeechConfigContext(string device, string systemName, string systemVersion)
        {
            System = new SpeechConfigSystem();
            Device = new SpeechConfigDevice();
            OS = new SpeechConfigOperatingSystem(device, systemName, systemVersion);
        }

        public enum OperatingSystem { Windows, Android, iOS, Linux }
    }

    [JsonObject("device")]
    public class SpeechConfigDevice
    {
        [JsonProperty("manufacturer")]
        public string Manufacturer { get => "Example Devices Inc."; }
        [JsonProperty("model")]
        public string Model { get => "Misemplis"; }
        [JsonProperty("version")]
        public string Version { get => "1.0.0"; }
    }

    public class SpeechConfigOperatingSystem
    {
        [JsonProperty("platform")]
        public string Platform { get; private set; }
        [JsonProperty("name")]
        public string Name { get; private set; }
        [JsonProperty("version")]
        public string Version { get; private set; }

        /// <summary>
        /// The device argument becomes Platform, not Name; the name parameter carries the system
        /// name.
        /// </summary>
        public SpeechConfigOperatingSystem(string device, string name, string version)
        {
            Platform = device;
            Name = name;
            Version = version;
        }
    }

    public class SpeechConfigSystem
    {
        [JsonProperty("version")]
        public string Version { get => "3.0.0"; }
    }
}
