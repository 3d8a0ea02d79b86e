/*
 * Describes whether a user is registered, with display name, avatar data and a nullable sign-in
 * provider.
 */
using WelvaDex.Core.Utils.Auth;

namespace WelvaDex.Data.Models.Auth
{
    public class UserRegistrationStatus
    {
        public bool IsRegistered { get; set; }

        /// <summary>
        /// False when Avatar is null, empty or only whitespace.
        /// </summary>
        public bool HasAvatar { get { return !string.IsNullOrWhiteSpace(Avatar); } }
        public string DisplayName { get; set; }
        public string Avatar { get; set; }
        public string AvatarContentType { get; set; }
        public SignInProvider? ProviderKind { get; set; }
    }
}
