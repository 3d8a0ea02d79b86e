using System;

namespace WelvaDex.Core.Transcription.Events.Authentication
{
    /// <summary>
    /// Token fogadásának eseményargumentuma.
    /// </summary>
    public class TokenReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Token érték.
        /// </summary>
        public string Token { get; private set; }

        /// <summary>
        /// Kapott token paraméter rögzítése.
        /// </summary>
        /// <param name="token">Token érték.</param>
        public TokenReceivedEventArgs(string token)
        {
            // The token is stored as given, without any check.
            Token = token;
        }
    }
}
