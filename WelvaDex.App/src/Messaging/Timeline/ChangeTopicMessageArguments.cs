namespace WelvaDex.App.Messaging.Timeline
{
    /// <summary>
    /// Sent with CHANGE_TOPIC_MESSAGE: the topic to show, and whether its details open next.
    /// </summary>
    public class ChangeTopicMessageArguments
    {
        public long TargetTopicId { get; set; }
        public bool OpenDetailsAfter { get; set; }
    }
}
