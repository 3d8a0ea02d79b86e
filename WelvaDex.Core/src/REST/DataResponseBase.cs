using Newtonsoft.Json;

namespace WelvaDex.Core.REST
{
    /// <summary>
    /// Szerverről visszaadott válasz adatok.
    /// </summary>
    /// <typeparam name="TResult">Válasz adatok típusa.</typeparam>
    public class DataResponseBase<TResult> : ResponseBase where TResult : class
    {
        /// <summary>
        /// Kapott fő adat tartalom.
        /// </summary>
        [JsonProperty("data")]
        public TResult Data { get; set; }
    }
}
