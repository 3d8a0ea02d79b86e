/*
 * Authentication failure for rejected credentials; the parameterless constructor uses an empty
 * message, and the other accepts any message.
 */
using System;

namespace WelvaDex.Core.Exceptions.Auth
{
    public class InvalidCredentialsException : AuthException
    {
        public InvalidCredentialsException() : base(String.Empty)
        {
        }

        public InvalidCredentialsException(string message) : base(message)
        {
        }
    }
}
