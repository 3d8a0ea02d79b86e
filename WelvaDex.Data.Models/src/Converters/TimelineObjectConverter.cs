/*
 * Reads timeline entries stored as an envelope {kind, data} and picks the concrete type from kind;
 * this is the shape TimelinePageObjectConverter writes.
 */
using System;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace WelvaDex.Data.Models.Converters
{
    public class TimelineObjectConverter : JsonConverter
    {

        /// <summary>
        /// Matches ITimelineObject exactly, not its implementations, so it applies only where the
        /// declared type is the interface, as in TimelinePage.Rows.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            if (objectType == typeof(ITimelineObject))
                return true;

            return false;
        }
        public override object ReadJson(JsonReader reader, Type objectType,
        object existingValue, JsonSerializer serializer)
        {
            JObject jObj = JObject.Load(reader);

            // A missing or non-numeric kind makes this cast throw. For example, kind 2 maps to
            // contibution and yields a Message, while kind 0 or any unknown value returns null.
            TimelineRowKind kind = (TimelineRowKind)((int)jObj["kind"]);

            switch (kind)
            {
                case TimelineRowKind.contibution:
                    // The data part is deserialized with JsonConvert defaults, not with the
                    // serializer passed in.
                    return JsonConvert.DeserializeObject<Message>(jObj["data"].ToString());
                case TimelineRowKind.topicEvent:
                    return JsonConvert.DeserializeObject<TopicEvent>(jObj["data"].ToString());
                default:
                    return null;
            }
        }

        public override bool CanWrite { get { return false; } }

        public override void WriteJson(JsonWriter writer, object value,
        JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
