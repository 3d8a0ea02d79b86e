/*
 * Bodies for posting a message to a topic and editing its content.
 */
namespace WelvaDex.Data.Api.Requests.Message
{
    public class PostMessageRequest
    {
        public string Content { get; set; }
        public long TopicId { get; set; }
    }

    public class EditMessageRequest
    {
        public string Content { get; set; }
    }
}
