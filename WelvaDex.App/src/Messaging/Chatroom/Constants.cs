/*
 * String constants for chatroom messages, each a dotted value under the chatroom prefix.
 */
namespace WelvaDex.App.Messaging.Chatroom
{
    public static class Constants
    {
        public const string DISCUSSION_RELOAD = "chatroom.reload";
        public const string DISCUSSION_WITH_UPPER_MESSAGE = "chatroom.moveToDiscussion";
    }
}
