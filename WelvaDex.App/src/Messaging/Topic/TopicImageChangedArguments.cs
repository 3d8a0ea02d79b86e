namespace WelvaDex.App.Messaging.Topic
{
    /// <summary>
    /// Sent when a topic's picture is changed or removed.
    /// </summary>
    public class TopicImageChangedArguments
    {
        public long TopicId { get; set; }
    }
}
