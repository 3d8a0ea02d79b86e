/*
 * Incoming message chosen when a frame's Path equals 'MessageService.EditedMessageInTopic',
 * ignoring case. Json.NET fills the topic, message and author fields from Payload or Data.
 */
namespace WelvaDex.Core.InternalWebsockets.Messages.In.Topic
{
    public class EditedMessageInTopic : InMessage
    {
        public override string EventName => "MessageService.EditedMessageInTopic";

        public long TopicId { get; set; }

        public long MessageId { get; set; }
        
        public long AuthorTopicMemberId { get; set; }
        
        public string AuthorFirstName { get; set; }

        public string AuthorLastName { get; set; }

        public bool IsPicture { get; set; }
    }
}
