/*
 * Authentication failure about user information that passes its message straight to AuthException.
 */
namespace WelvaDex.Core.Exceptions.Auth
{
    public class AuthUserInfosException : AuthException
    {
        public AuthUserInfosException(string message) : base(message)
        {
        }
    }
}
