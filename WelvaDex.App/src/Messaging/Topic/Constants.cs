/*
 * Two string constants for topic messages, both under the topic prefix.
 */
namespace WelvaDex.App.Messaging.Topic
{
    public static class Constants
    {
        public const string TOPIC_IMAGE_CHANGED = "topic.pictureChange";
        public const string NEWS_IN_TOPIC_MESSAGE = "topic.newsInTopic";
    }
}
