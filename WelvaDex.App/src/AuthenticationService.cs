/*
 * Implements IAuthentication by delegating to an IAuthService created through Factory.Instantiate
 * in the constructor. A token is renewed either from a user name and password or from an external
 * sign-in provider, where SignInManager first retrieves the provider's token for the e-mail and
 * that token is then exchanged with the service. Both paths wrap the returned token and expiration
 * date in an AuthenticationResult, and revocation is passed straight through.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using WelvaDex.Core;
using WelvaDex.Core.Utils.Auth;
using WelvaDex.Data.Api;
using WelvaDex.Data.Models.Auth;
using WelvaDex.Data.Source;

namespace WelvaDex.App
{
    public class AuthenticationService : IAuthentication
    {
        private IAuthService authService;
        public AuthenticationService()
        {
            authService = Factory.Instantiate<IAuthService>();
        }

        public async Task<AuthenticationResult> RenewToken(NetworkCredential credentials)
        {
            var response = await authService.TryAuthorizeAsync(credentials.UserName, credentials.Password);
            return new AuthenticationResult(response.Token, response.ExpirationDate);
        }

        public async Task<AuthenticationResult> RenewToken(SignInProvider provider, string email)
        {
            var token = await new SignInManager().RetreiveAuthTokenAsync(provider, email);
            TokenResponse response = await authService.TryAuthorizeFromExternalProvider(token, provider);
            return new AuthenticationResult(response.Token, response.ExpirationDate);
        }

        public async Task RevokeTokenAsync(string token)
        {
            await authService.RevokeTokenAsync(token);
        }
    }
}
