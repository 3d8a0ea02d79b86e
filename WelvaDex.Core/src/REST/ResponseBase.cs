using Newtonsoft.Json;

namespace WelvaDex.Core.REST
{
    /// <summary>
    /// Szerver által visszaadott REST válasz adatai.
    /// </summary>
    public class ResponseBase
    {
        /// <summary>
        /// Sikeres volt-e a kérés.
        /// </summary>
        [JsonProperty("success")]
        public bool IsSuccess { get; set; }

        /// <summary>
        /// Hibakód.
        /// </summary>
        [JsonProperty("errorCode")]
        public int ErrorCode { get; set; }

        /// <summary>
        /// Hiba szöveg.
        /// </summary>
        [JsonProperty("errorMessage")]
        public string Error { get; set; }
    }
}
