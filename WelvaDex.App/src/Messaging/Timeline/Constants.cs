/*
 * String constants for timeline messages, each a dotted value under the timeline prefix. All eight
 * values are distinct, so each constant names a different message.
 */
namespace WelvaDex.App.Messaging.Timeline
{
    public static class Constants
    {
        public const string NEWS_FOR_TOPIC_MESSAGE = "timeline.checkNews";
        public const string CHANGE_TOPIC_MESSAGE = "timeline.changeTopic";
        public const string CHANGE_GROUP_AND_TOPIC_MESSAGE = "timeline.changeGroupAndTopic";
        public const string GOTO_GROUP_AND_TOPIC_MESSAGE = "timeline.gotoGroupAndTopic";
        public const string DELETE_MESSAGE_FROM_TIMELINE = "timeline.removeMessage";
        public const string RELOAD_TIMELINE = "timeline.reload";
        public const string LEFT_TOPIC_MESSAGE = "timeline.leftTopic";
        public const string INSERT_POST_MESSAGE = "timeline.postNewMessage";
}
}
