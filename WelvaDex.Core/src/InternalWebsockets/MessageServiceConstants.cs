/*
 * Message key prefix, ending in a colon, for a user connecting on a topic.
 */
namespace WelvaDex.Core.InternalWebsockets
{
    public static class MessageServiceConstants
    {
        public const string NEW_USER_CONNECTED_ON_TOPIC = "ws.NewsUpperConnected.Topic:";
    }
}
