/*
 * Envelope that pairs a Path with a message. Serialize writes the whole runtime object with
 * Json.NET, so the generic subclass also emits its typed Payload.
 */
using System.Dynamic;
using WelvaDex.Core.InternalWebsockets.Messages;
using Newtonsoft.Json;

namespace WelvaDex.Core.InternalWebsockets
{
    public class MessagePayload
    {
        public string Path { get; set; }

        public virtual string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public abstract class MessagePayload<TMessageBase> : MessagePayload
    where TMessageBase : MessageBase
    {
        public TMessageBase Payload { get; set; }
    }
}
