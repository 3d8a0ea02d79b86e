/*
 * Field-free outgoing message; its attribute path comes from the RESET_TOPIC_PATH constant.
 */
namespace WelvaDex.Core.InternalWebsockets.Messages.Out.Users
{
    [MessageDefinition(RESET_TOPIC_PATH)]
	public class ResetCurrentTopicMessage : MessageBase
	{
		internal const string RESET_TOPIC_PATH = "UserService.ResetCurrentTopic";
	}
}
