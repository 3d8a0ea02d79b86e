/*
 * Signals that voice was detected for the given request id.
 */
namespace WelvaDex.Core.Transcription.Events.Client
{
    public class VoiceDetectedEventArgs : IdentifiedEventArgs
    {
        public VoiceDetectedEventArgs(string requestId) : base(requestId)
        {
        }
    }
}
