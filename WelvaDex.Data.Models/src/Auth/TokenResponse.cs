/*
 * Holds an issued token and its expiry date; both are set once by the constructor because the
 * setters are private.
 */
using System;

namespace WelvaDex.Data.Models.Auth
{
    public class TokenResponse
    {
        public TokenResponse(string token, DateTime expirationDate)
        {
            Token = token;
            ExpirationDate = expirationDate;
        }

        public string Token { get; private set; }
        public DateTime ExpirationDate { get; private set; }
    }
}
