/*
 * Authentication failure for an email already registered under another sign-in provider, recording
 * that provider either directly or by parsing its name.
 */
using System;
using WelvaDex.Core.Utils.Auth;

namespace WelvaDex.Core.Exceptions.Auth
{
    public class UserAlreadyExistWithAnotherProviderException : AuthException
    {
        public SignInProvider Provider { get; private set; }

        public UserAlreadyExistWithAnotherProviderException(string provider) : base("Email already used with another provider")
        {
            SignInProvider providerEnum;
            // This Enum.TryParse overload is case-sensitive and also accepts numeric strings. An
            // unrecognized name leaves Provider at the enum's zero default value.
            if (Enum.TryParse(provider, out providerEnum))
            {
                Provider = providerEnum;
            }
        }

        public UserAlreadyExistWithAnotherProviderException(SignInProvider provider) : base("Email already used with another provider")
        {
            Provider = provider;
        }
    }
}
