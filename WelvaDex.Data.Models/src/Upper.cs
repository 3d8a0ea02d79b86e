using Newtonsoft.Json;

namespace WelvaDex.Data.Models
{
    /// <summary>
    /// An Upper can join or create a topic only once complete.
    /// </summary>
    public enum UpperState
    {
        /// <summary>
        /// Valeur par défaut pour signaler une erreur
        /// </summary>
        none = 0,
        /// <summary>
        /// En cours de creation (!! ne peut pas anjoindre de topic) !!
        /// </summary>
        creation = 1,
        /// <summary>
        /// Creé sur welvadex (!! peut rejoindre un topic, ou creer un topic) !!
        /// </summary>
        complete = 2
    }


    /// <summary>
    /// Account linked to a group user, holding its telephony login.
    /// </summary>
    public class Upper : ModelBase
    {
        public string Email { get; set; }
        /// <summary>
        /// JSON field "AsteriskUserNumber" maps to AsteriskUserLogin.
        /// </summary>
        [JsonProperty("AsteriskUserNumber")]
        public string AsteriskUserLogin { get; set; }
        public string AsteriskUserSecret { get; set; }
        public UpperState State { get; set; }
        /// <summary>
        /// JSON field "token" maps to KeeperToken.
        /// </summary>
        [JsonProperty("token")]
        public string KeeperToken { get; set; }

        public bool Deleted { get; set; }
        public string PendingCreationToken { get; set; }
    }
}
