/*
 * Field-free incoming message; a matching Path 'UserService.TopicUppersChange' alone notifies its
 * listeners.
 */
namespace WelvaDex.Core.InternalWebsockets.Messages.In.Users
{
    public class TopicUppersChange : InMessage
    {
        public override string EventName => "UserService.TopicUppersChange";
    }
}
