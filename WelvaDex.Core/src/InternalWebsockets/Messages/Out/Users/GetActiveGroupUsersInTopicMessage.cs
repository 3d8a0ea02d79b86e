/*
 * Field-free outgoing request; its payload serializes to an empty JSON object.
 */
namespace WelvaDex.Core.InternalWebsockets.Messages.Out.Users
{
    [MessageDefinition("UserService.GetActiveGroupUsersInTopic")]
    public class GetActiveGroupUsersInTopicMessage : MessageBase
    {
    }
}
