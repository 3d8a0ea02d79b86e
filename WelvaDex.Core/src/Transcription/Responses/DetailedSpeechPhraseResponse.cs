/*
 * Detailed recognition result whose NBest JSON array is read into Alternatives, each candidate
 * with its own confidence.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace WelvaDex.Core.Transcription.Responses
{
    public class DetailedSpeechPhraseResponse : SpeechPhraseBase
    {
        public override Kind ResultKind => Kind.detailed;

        [JsonProperty("NBest")]
        public IEnumerable<SpeechPhraseAlternativeResponse> Alternatives { get; set; }
    }
}
