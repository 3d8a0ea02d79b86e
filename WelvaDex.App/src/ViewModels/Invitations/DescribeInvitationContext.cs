/*
 * Defines where an invitation starts and which role invitees get.
 */
namespace WelvaDex.App.ViewModels.Invitations
{
    public enum Context
    {
        none,
        fromGroupCreation,
        fromTopicCreation,
        fromTopicDetails
    }

    public enum InviteAs
    {
        member,
        owner
    }
}
