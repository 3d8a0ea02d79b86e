/*
 * Incoming message matched to Path 'MessageService.SendMessageInTopic', ignoring case. It carries
 * the same fields as EditedMessageInTopic plus the Message text, filled by Json.NET.
 */
namespace WelvaDex.Core.InternalWebsockets.Messages.In.Topic
{
    public class MessageInTopic : InMessage
    {
        public override string EventName => "MessageService.SendMessageInTopic";
            
        public string Message { get; set; }

        public long TopicId { get; set; }

        public long MessageId { get; set; }
        
        public long AuthorTopicMemberId { get; set; }
        
        public string AuthorFirstName { get; set; }

        public string AuthorLastName { get; set; }

        public bool IsPicture { get; set; }
    }
}
