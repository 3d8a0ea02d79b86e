/*
 * Outgoing message whose path comes from the constant; Json.NET skips constants, so the payload
 * holds only CurrentTopicId.
 */
namespace WelvaDex.Core.InternalWebsockets.Messages.Out.Users
{
    [MessageDefinition(SET_CURRENT_TOPIC_PATH)]
	public class SetCurrentTopic : MessageBase
	{
        internal const string SET_CURRENT_TOPIC_PATH = "UserService.SetCurrentTopic";

        public long CurrentTopicId { get; set; }
	}
}
