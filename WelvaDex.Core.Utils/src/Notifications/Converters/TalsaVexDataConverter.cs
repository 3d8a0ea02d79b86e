/*
 * Reads the notification payload by type: the numeric "kind" field picks which TalsaVexData
 * subclass the JSON object becomes. An object without it, or with an unmanaged kind, reads as
 * null. Writing uses the serializer's ordinary output.
 */
using WelvaDex.Core.Utils.Notifications.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;

namespace WelvaDex.Core.Utils.Notifications.Converters
{
	public class TalsaVexDataConverter : JsonConverter<TalsaVexData>
	{
		private const string KIND_PROPERTY_NAME = "kind";

		public override TalsaVexData ReadJson(JsonReader reader, Type objectType, TalsaVexData existingValue, bool hasExistingValue, JsonSerializer serializer)
		{
			var jobj = JObject.Load(reader);
			if (jobj == null ||
				!jobj.ContainsKey (KIND_PROPERTY_NAME))
				return null;
			
			// The token is cast to int and then to Kind, so the kind must be numeric.
			var kind = (Kind)((int)jobj[KIND_PROPERTY_NAME]);
			if (!TalsaVexData.IsManagedNotificationKind(kind))
				return null;
			
			switch (kind)
			{
				case Kind.messageInTopic:
                    // The subtype is read with JsonConvert defaults rather than the passed
                    // serializer, so the caller's settings do not apply to it.
                    return JsonConvert.DeserializeObject<MessageInTopicTalsaVexData>(jobj.ToString());
				case Kind.inviteInTopic:
					return JsonConvert.DeserializeObject<InviteInTopicTalsaVexData>(jobj.ToString());
			}

			return null;
		}

		public override void WriteJson(JsonWriter writer, TalsaVexData value, JsonSerializer serializer)
		{
			serializer.Serialize(writer, value);
		}
	}
}
