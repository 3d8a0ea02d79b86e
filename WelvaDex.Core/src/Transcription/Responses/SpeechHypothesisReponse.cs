/*
 * Partial recognition text with the offset and duration the service reports.
 */
namespace WelvaDex.Core.Transcription.Responses
{
    public class SpeechHypothesisReponse
    {
        public string Text { get; set; }
        public ulong Offset { get; set; }
        public ulong Duration { get; set; }
    }
}
