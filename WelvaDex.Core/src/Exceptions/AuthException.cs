/*
 * Abstract base for authentication failures; subclasses supply only the message.
 */
using System;

namespace WelvaDex.Core.Exceptions
{
    public abstract class AuthException : Exception
    {
        protected AuthException(string message): base(message) { }
    }
}
