/*
 * Simple recognition result holding only a single display text.
 */
namespace WelvaDex.Core.Transcription.Responses
{
    public class SimpleSpeechPhraseResponse : SpeechPhraseBase
    {
        public override Kind ResultKind => Kind.simple;
        public string DisplayText { get; set; }
    }
}
