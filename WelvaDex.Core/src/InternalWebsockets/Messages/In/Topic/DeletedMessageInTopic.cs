/*
 * Incoming message for Path 'MessageService.DeletedMessageInTopic'; Json.NET fills only TopicId
 * and MessageId.
 */
namespace WelvaDex.Core.InternalWebsockets.Messages.In.Topic
{
    public class DeletedMessageInTopic : InMessage
    {
        public override string EventName =>"MessageService.DeletedMessageInTopic";

        public long TopicId { get; set; }

        public long MessageId { get; set; }
    }
}
