using Newtonsoft.Json;

namespace WelvaDex.Data.Models
{
    /// <summary>
    /// Représente les données d'enregistrement, d'un périphérique sur Azure Notification Hub
    /// </summary>
    public class DeviceRegistrationResult : ModelBase
    {
        /// <summary>
        /// Id de l'enregistrement
        /// </summary>
        public string RegistrationId { get; set; }
        /// <summary>
        /// Token du service de notification Push (p. ex. WNS, GCM ou APNS)
        /// </summary>
        [JsonProperty("handle")]
        public string PushToken { get; set; }
    }
}
