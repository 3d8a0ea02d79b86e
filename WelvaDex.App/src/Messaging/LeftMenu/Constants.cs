/*
 * String constants for left-menu messages, each under the leftMenu prefix. Because they are const,
 * their values are copied into each compiled caller, so changing one requires those callers to be
 * rebuilt.
 */
namespace WelvaDex.App.Messaging.LeftMenu
{
    public static class Constants
    {
        public const string LEFT_MENU_RELOAD_MESSAGE = "leftMenu.reload";
        public const string LEFT_MENU_HIDE_MESSAGE = "leftMenu.hide";
        public const string LEFT_MENU_SHOW_MESSAGE = "leftMenu.show";
        public const string INVITE_IN_CURRENT_TOPIC_MESSAGE = "leftMenu.inviteInCurrentTopic";
        public const string RELOAD_TOPIC_LIST_MESSAGE = "leftMenu.reloadTopics";
        public const string RELOAD_DISCUSSION_LIST_MESSAGE = "leftMenu.reloadDiscussions";
        public const string REFRESH_NOTIFICATION_DOT = "leftMenu.notificationDot.refresh";
    }
}
