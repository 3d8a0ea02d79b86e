/*
 * Writes Message and TopicEvent as an envelope {kind, data}, the shape TimelineObjectConverter
 * reads back; reading through this converter is disabled.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WelvaDex.Data.Models.Converters
{
    public class TimelinePageObjectConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            if (objectType == typeof(Message) || objectType == typeof(TopicEvent))
                return true;

            return false;
        }

        public override bool CanRead { get { return false; } }

        public override object ReadJson(JsonReader reader, Type objectType,
       object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override bool CanWrite { get { return true; } }

        public override void WriteJson(JsonWriter writer, object value,
        JsonSerializer serializer)
        {
            JObject result = new JObject();
            // The check uses the runtime type, so the declared property type has no effect on
            // kind.
            Type objType = value.GetType();

            // A Message gets kind 2 (contibution) and anything else gets 1 (topicEvent), so a
            // TopicEvent is written as {"kind":1,"data":{...}}.
            result.Add("kind", objType == typeof(Message) ? (int)TimelineRowKind.contibution : (int)TimelineRowKind.topicEvent);
            // The payload is serialized by JToken.FromObject, without the serializer passed in.
            result.Add("data", objType == typeof(Message) ? JToken.FromObject(value as Message) : JToken.FromObject(value as TopicEvent));

            result.WriteTo(writer);
        }
    }
}
