/*
 * Event data for a recognized phrase: the request id, whether recognition succeeded, the phrase
 * text, and optional alternatives, which stay null when the caller passes none.
 */
using WelvaDex.Core.Transcription.Models;
using System.Collections.Generic;

namespace WelvaDex.Core.Transcription.Events.Client
{
    public class SpeechPhraseEventArgs : IdentifiedEventArgs
    {
        public bool Success { get; private set; }
        public string Phrase { get; private set; }
        public IEnumerable<PhraseAlternative> Alternatives { get; private set; }

        public SpeechPhraseEventArgs(string requestId, bool success, string phrase, IEnumerable<PhraseAlternative> alternatives = null) : base(requestId)
        {
            Success = success;
            Phrase = phrase;
            Alternatives = alternatives;
        }
    }
}
