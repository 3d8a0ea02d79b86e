/*
 * Maps a user profile from JSON, using custom key names for some fields.
 */
using Newtonsoft.Json;

namespace WelvaDex.Data.Models
{
    public class KeeperUser
    {
        public string Sub { get; set; }
        /// <summary>
        /// Email is read from the JSON key name.
        /// </summary>
        [JsonProperty("name")]
        public string Email { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string PhoneNumber { get; set; }
        public string AvatarURL { get; set; }
        public string Language { get; set; }
        /// <summary>
        /// Dotted keys such as admin.enjoy need JsonProperty, since they are not valid C#
        /// identifiers.
        /// </summary>
        [JsonProperty("admin.enjoy")]
        public bool IsAdminEnjoy { get; set; }
        [JsonProperty("enrolled.beta.program")]
        public bool IsEnrolledBetaProgram { get; set; }
    }
}
