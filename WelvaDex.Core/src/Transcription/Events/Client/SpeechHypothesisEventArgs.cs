/*
 * Event data pairing a request id with a hypothesis string for that request.
 */
namespace WelvaDex.Core.Transcription.Events.Client
{
    public class SpeechHypothesisEventArgs : IdentifiedEventArgs
    {
        public string Hypothesis { get; private set; }
        public SpeechHypothesisEventArgs(string requestId, string hypothesis) : base(requestId)
        {
            Hypothesis = hypothesis;
        }
    }
}
