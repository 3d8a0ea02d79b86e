/*
 * Notification payload data: a base type with the kind and the notification, topic and group ids,
 * plus invite and message subtypes. The message subtype adds a message id. Only inviteInTopic and
 * messageInTopic count as managed.
 */
using Newtonsoft.Json;
using System.Linq;

namespace WelvaDex.Core.Utils.Notifications.Data
{
	public class TalsaVexData
	{
		public Kind Kind { get; set; }
		public long NotificationId { get; set; }

		public long TopicId { get; set; }
		public long GroupId { get; set; }
		
		public static bool IsManagedNotificationKind(Kind kind)
		{
			return new[] 
			{ 
				Kind.inviteInTopic,
				Kind.messageInTopic
			}
			.Contains(kind); //Only managed notifications are allowed
		}

		public static TalsaVexData FromSerializedValue(string serializedValue)
		{
			if (string.IsNullOrWhiteSpace(serializedValue))
				return null;

			// Reads into the base type only, so subtype fields such as MessageId are dropped.
			return JsonConvert.DeserializeObject<TalsaVexData>(serializedValue);
		}

		public override string ToString()
		{
			return $"NotifId : { NotificationId } // Kind : { Kind } // TopicId : { TopicId } // GroupId : { GroupId }"
;		}
	}

	public class InviteInTopicTalsaVexData : TalsaVexData
	{
	}

	public class MessageInTopicTalsaVexData : TalsaVexData
	{
		public long MessageId { get; set; }
	}
}
