using System;

namespace WelvaDex.Core.Transcription.Events.Client
{
    /// <summary>
    /// Kapcsolat lezárás eseményének loghikai adatkapsulája.
    /// </summary>
    public class ConnectionClosedEventArgs : EventArgs
    {
        #region Private Construcitive Const Properties

        /// <summary>
        /// Standard websocket close codes; only 1000 counts as a normal close.
        /// </summary>
        private const short CLOSE_REASON_NORMAL_CLOSURE = 1000;
        private const short CLOSE_REASON_PROTOCOL_ERROR = 1002;
        private const short CLOSE_REASON_INVALID_PAYLOAD = 1007;
        private const short CLOSE_REASON_SERVER_ERROR = 1011;

        #endregion Private Construcitive Const Properties

        #region Public Construcitive Properties

        /// <summary>
        /// Le kapcsolódás oka (szerver oldali).
        /// </summary>
        public short ReasonCode { get; private set; }

        /// <summary>
        /// Le kapcsolódás oka (leíró szöveg).
        /// </summary>
        public string ReasonText { get; private set; }

        /// <summary>
        /// Normál le kapcsolódás történt-e.
        /// </summary>
        public bool IsNormalClose => ReasonCode == CLOSE_REASON_NORMAL_CLOSURE;

        #endregion Public Construcitive Properties

        #region Construcitive

        /// <summary>
        /// Adatok inicializálása.
        /// </summary>
        /// <param name="reasonCode">Le kapcsolódás oka (szerver oldali).</param>
        /// <param name="reasonText">Le kapcsolódás oka (leíró szöveg).</param>
        public ConnectionClosedEventArgs(short reasonCode, string reasonText) : base()
        {
            // The code is stored as given, so any value outside the listed ones is also kept.
            ReasonCode = reasonCode;
            ReasonText = reasonText;
        }

        #endregion Construcitive
    }
}
