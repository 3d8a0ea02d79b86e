/*
 * Signals that voice stopped being detected for the given request id.
 */
namespace WelvaDex.Core.Transcription.Events.Client
{
    public class VoiceNoLongerDetectedEventArgs : IdentifiedEventArgs
    {
        public VoiceNoLongerDetectedEventArgs(string requestId) : base(requestId)
        {
        }
    }
}
