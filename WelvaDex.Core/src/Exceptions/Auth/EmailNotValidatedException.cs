/*
 * Authentication failure thrown with a fixed message when an email is not validated.
 */
namespace WelvaDex.Core.Exceptions.Auth
{
    public class EmailNotValidatedException : AuthException
    {
        public EmailNotValidatedException() : base("Email not validated by user")
        {
        }
    }
}
