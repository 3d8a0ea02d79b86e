using System.Net.Http;
using System.Threading.Tasks;
using WelvaDex.Data.Models.Auth;
using WelvaDex.Core.Utils.Auth;
using WelvaDex.Data.Models;

namespace WelvaDex.Data.Source
{
    /// <summary>
    /// Account sign-in, token and profile operations.
    /// </summary>
    public interface IAuthService : ISource
    {
        /// <summary>
        /// Returns whether the account was created.
        /// </summary>
        Task<bool> RegisterAccount(string email, string firstName, string lastName, string password);

        /// <summary>
        /// Permet de connaître l'état de l'account
        /// </summary>
        Task<UserRegistrationStatus> IsUserRegisteredAsync(string username);

        /// <summary>
        /// Permet de récupérer l'avatar de l'utilisateur
        /// </summary>
        Task<byte[]> GetAvatarFromId(string id, string contentType);

        /// <summary>
        /// Permet de récuperer l'avatar de l'utilisateur avec l'AuthId
        /// </summary>
        Task<byte[]> GetAvatarFromAuthId(string authId);
        /// <summary>
        /// Takes an access token and returns a string for the speech service.
        /// </summary>
        Task<string> GetBingSpeechAPI(string token);

        /// <summary>
        /// Checks email confirmation by address; IsMailConfirmedAsync does the same by username.
        /// </summary>
        Task<bool> IsMailConfirmed(string email);
        
        /// <summary>
        /// Permet de connaître l'état de confirmation de l'email de l'utilisateur
        /// </summary>
        Task<bool> IsMailConfirmedAsync(string username);
        /// <summary>
        /// Gère la connexion au service auth
        /// </summary>
        Task<TokenResponse> TryAuthorizeAsync(string username, string password);

        /// <summary>
        /// Exchanges a token issued by an external sign-in provider for this service's own token.
        /// </summary>
        Task<TokenResponse> TryAuthorizeFromExternalProvider(string token, SignInProvider provider);
        /// <summary>
        /// Invalidates the given token, for use on sign-out.
        /// </summary>
        Task RevokeTokenAsync(string token);

        /// <summary>
        /// Needs a valid access token, as returned by the authorize methods.
        /// </summary>
        Task<KeeperUser> GetUserInfosAsync(string token);

        /// <summary>
        /// Returns whether the confirmation email was sent again.
        /// </summary>
        Task<bool> SendBackEmailConfirmationAsync(string email);
    }
}
