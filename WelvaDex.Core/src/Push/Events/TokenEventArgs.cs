/*
 * Immutable event data holding a single token string, set by the constructor.
 */
using System;

namespace WelvaDex.Core.Push.Events
{
    public class TokenEventArgs : EventArgs
    {
        public string Token { get; }

        public TokenEventArgs(string token)
        {
            Token = token;
        }
    }
}
