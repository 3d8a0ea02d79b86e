/*
 * Event data for an expired token, carrying the email and password given at construction, both
 * read-only afterward.
 */
using System;

namespace WelvaDex.Core.Events.Session
{
    public class TokenExpiredEventArgs : EventArgs
    {
        public TokenExpiredEventArgs(string email, string password)
        {
            this.Email = email;
            this.Password = password;
        }

        public string Email { get; private set; }

        public string Password { get; private set; }
    }
}
