/*
 * Signals that silence timed out for the request id it carries.
 */
namespace WelvaDex.Core.Transcription.Events.Client
{
    public class SilenceTimeoutDetectedEventArgs : IdentifiedEventArgs
    {
        public SilenceTimeoutDetectedEventArgs(string requestId) : base(requestId) { }
    }
}
