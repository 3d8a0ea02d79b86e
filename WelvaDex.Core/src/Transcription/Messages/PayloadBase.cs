/*
 * Base for message bodies; the path is kept out of the JSON and read by TextMessage to build the
 * header.
 */
using WelvaDex.Core.Utils.Serialization;
using Newtonsoft.Json;

namespace WelvaDex.Core.Transcription.Messages
{
    public abstract class PayloadBase
    {
        [JsonIgnore]
        public abstract Headers.PathKind Path { get; }

        public string GetMessage()
        {
            return JSONSerializer.SerializeObject(this, false);
        }
    }
}
