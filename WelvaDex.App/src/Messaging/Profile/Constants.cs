/*
 * Holds one string constant under the profile prefix for editing a group user.
 */
namespace WelvaDex.App.Messaging.Profile
{
    public static class Constants
    {
        public const string EDIT_PROFILE_USER = "profile.groupUser.edit";
    }
}
