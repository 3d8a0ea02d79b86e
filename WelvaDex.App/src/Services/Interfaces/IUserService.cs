/*
 * Declares account operations: checks for mail confirmation and registration status, registration,
 * sign-in by password or through an external provider, reconnection attempts, token refresh and
 * logout. The external-provider calls take a token together with a SignInProvider, and
 * RefreshTokenAsync returns a string.
 */
using WelvaDex.Core.Utils.Auth;
using WelvaDex.Data.Models.Auth;
using System.Threading.Tasks;

namespace WelvaDex.App.Services.Interfaces
{
    public interface IUserService : IServiceBase
    {
        Task<bool> IsMailConfirmedAsync(string email);
        Task<bool> RegisterAccountAsync(string email, string firstName, string lastName, string password);
        Task<UserRegistrationStatus> GetRegistrationStatusAsync(string email);
        Task AuthenticateUserAsync(string email, string password);

        Task<bool> TryReconnectUserAsync();




        Task AuthenticateUserFromExternalProviderAsync(string token, SignInProvider provider);
        Task<bool> TryReconnectUserFromExternalProvider(string token, SignInProvider provider);

        Task<string> RefreshTokenAsync();
        Task LogoutAsync();
    }
}
