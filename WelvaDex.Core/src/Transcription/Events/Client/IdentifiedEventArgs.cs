using System;

namespace WelvaDex.Core.Transcription.Events.Client
{
    /// <summary>
    /// Azonosító igénnyel rendelkező esemény bicke.
    /// </summary>
    public abstract class IdentifiedEventArgs : EventArgs
    {
        /// <summary>
        /// Azonosító érték.
        /// </summary>
        public string RequestId { get; private set; }

        /// <summary>
        /// Azonosító érték beállítása.
        /// </summary>
        /// <param name="requestId">azonosító érték.</param>
        public IdentifiedEventArgs(string requestId)
        {
            // Links the event to the request id of the recognition turn.
            RequestId = requestId;
        }
    }
}
