/*
 * Field-free outgoing request to 'UserService.GetActiveGroupUsers'; its payload is an empty
 * object.
 */
namespace WelvaDex.Core.InternalWebsockets.Messages.Out.Users
{
    [MessageDefinition("UserService.GetActiveGroupUsers")]
    public class GetActiveGroupUsersMessage : MessageBase
    {
    }
}
