/*
 * Field-free incoming message; a matching Path 'UserService.GroupUppersChange' alone notifies its
 * listeners.
 */
namespace WelvaDex.Core.InternalWebsockets.Messages.In.Users
{
    public class GroupUppersChange : InMessage
    {
        public override string EventName => "UserService.GroupUppersChange";
    }
}
