/*
 * Incoming message for Path 'NotifyTopicMemberRemoved', which has no service prefix, carrying
 * TopicId and GroupId.
 */
namespace WelvaDex.Core.InternalWebsockets.Messages.In.TopicMember
{
    public class NotifyTopicMemberRemoved : InMessage
    {
        public override string EventName => "NotifyTopicMemberRemoved";

        public long TopicId { get; set; }

        public long GroupId { get; set; }
    }
}   
