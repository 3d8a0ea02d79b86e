
/*
 * Lists timeline action kinds. Each kind except unknown carries two description format keys: one
 * for another user and one for the current user.
 */
namespace WelvaDex.App.ViewModels.Timeline
{
    public enum ActionKind
    {
        /// <summary>
        /// This is the zero default, and it has no format attribute, so it has no description keys.
        /// </summary>
        unknown,

        [ActionDescriptionFormat("EVENT_USER_JOIN_TOPIC", "EVENT_CURRENT_USER_JOIN_TOPIC")]
        joinTopic,

        [ActionDescriptionFormat("EVENT_USER_LEFT_TOPIC", "EVENT_CURRENT_USER_LEFT_TOPIC")]
        leftTopic,

        [ActionDescriptionFormat("EVENT_USER_CREATE_TOPIC", "EVENT_CURRENT_USER_CREATE_TOPIC")]
        createTopic,

        /// <summary>
        /// Only this and userInvited set hasExtraData.
        /// </summary>
        [ActionDescriptionFormat("EVENT_USER_UPDATE_TOPIC", "EVENT_CURRENT_USER_UPDATE_TOPIC", hasExtraData: true)]
        renameTopic,

        [ActionDescriptionFormat("EVENT_USER_INVITE_TOPIC", "EVENT_CURRENT_USER_INVITE_TOPIC", hasExtraData: true)]
        userInvited,

    }
}
