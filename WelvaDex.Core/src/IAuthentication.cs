/*
 * Contract for token handling: revoke a token, or get a fresh result from network credentials or
 * from an external provider plus an email.
 */
using System.Net;
using System.Threading.Tasks;
using WelvaDex.Core.Utils.Auth;

namespace WelvaDex.Core
{
    public interface IAuthentication
    {
        Task RevokeTokenAsync(string token);
        Task<AuthenticationResult> RenewToken(NetworkCredential credentials);
        Task<AuthenticationResult> RenewToken(SignInProvider provider, string email);
    }
}
