/*
 * Authentication failure with a fixed connection message that can record the unreachable URI; the
 * parameterless form leaves AuthUri null.
 */
using System;

namespace WelvaDex.Core.Exceptions.Auth
{
    public class UnreachableAuthServerException : AuthException
    {
        public Uri AuthUri { get; private set; }

        public UnreachableAuthServerException() : this(null)
        {
        }

        public UnreachableAuthServerException(Uri authUri) : base("Unable to connect to auth service")
        {
            AuthUri = authUri;
        }
    }
}
