/*
 * Immutable pair of an access token and its expiry time, returned by token renewal and stored
 * through Session.SetAuthorizationValues.
 */
using System;
namespace WelvaDex.Core
{
    public class AuthenticationResult
    {
        public AuthenticationResult(string token, DateTime expirationDate)
        {
            Token = token;
            ExpirationDate = expirationDate;
        }

        public string Token { get; private set; }

        public DateTime ExpirationDate { get; private set; }
    }
}
