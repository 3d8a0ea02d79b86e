namespace WelvaDex.App.Messaging.Timeline
{
    /// <summary>
    /// Sent with CHANGE_GROUP_AND_TOPIC_MESSAGE. The subscriber loads the group and topic from
    /// their ids when they are not given, and the topic from the group when its id is 0.
    /// </summary>
    public class ChangeGroupAndTopicMessage
    {
        public enum GroupSelectionContext { speedAccess, switchFromSelector, afterUserDeletedFromTopic, invitation }

        public Data.Models.Group Group { get; set; }
        public long GroupId { get; set; }
        public Data.Models.Topic Topic { get; set; }
        public long TopicId { get; set; }
        public bool OpenTopicDetailsAfter { get; set; }
        public GroupSelectionContext Context { get; set; }
    }
}
