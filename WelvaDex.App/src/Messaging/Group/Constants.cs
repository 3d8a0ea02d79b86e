/*
 * String constants for group messages, each a dotted value under the group prefix and compared by
 * exact string.
 */
namespace WelvaDex.App.Messaging.Group
{
    public static class Constants
    {
        public const string EDIT_GROUP_MESSAGE = "group.editCurrent";
        public const string REMOVE_USER_FROM_GROUP_MESSAGE = "group.upperMoved";
        public const string NEWS_IN_GROUP_MESSAGE = "group.newsInGroup";
    }
}
