/*
 * Account-creation failure whose message is the localized text looked up for the given code in the
 * user area.
 */
using System;

namespace WelvaDex.Core.Exceptions.Auth
{
    public class AccountCreationException : Exception
    {
        public AccountCreationException(string code) : base(Translate.TranslateExtension.GetLocalizedValue(code, Translate.Area.user))
        {
        }
    }
}
