/*
 * Common base for simple and detailed recognition results; ResultKind tells which subclass an
 * instance is, and both helpers cast on it to read the phrase or the alternatives.
 */
using System.Collections.Generic;
using System.Linq;

namespace WelvaDex.Core.Transcription.Responses
{
    public abstract class SpeechPhraseBase
    {
        public enum Kind { simple, detailed }
        public abstract Kind ResultKind { get; }

        public enum Status { Success, NoMatch, InitialSilenceTimeout }
        public Status RecognitionStatus { get; set; }

        public ulong Offset { get; set; }
        public ulong Duration { get; set; }

        public string GetPhrase()
        {
            if (ResultKind == Kind.simple)
                return (this as SimpleSpeechPhraseResponse).DisplayText;

            // For detailed results, the display text of the highest-confidence alternative wins;
            // with no alternatives the result is null.
            return (this as DetailedSpeechPhraseResponse).Alternatives?.OrderByDescending(e => e.Confidence).FirstOrDefault()?.Display;
        }

        public IEnumerable<SpeechPhraseAlternativeResponse> GetAlternatives()
        {
            // Simple results carry no alternatives, so null is returned rather than an empty
            // sequence.
            if (ResultKind == Kind.simple)
                return null;

            return (this as DetailedSpeechPhraseResponse).Alternatives;
        }
    }
}
