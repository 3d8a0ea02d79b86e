/*
 * Collects timestamp strings of received service messages under the dotted JSON keys
 * speech.hypothesis, speech.endDetected, speech.phrase and turn.end.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace WelvaDex.Core.Transcription.Models
{
    public class TelemetryData
    {
        [JsonProperty("speech.hypothesis")]
        public IList<string> Hypothesis { get; set; }

        [JsonProperty("speech.endDetected")]
        public string EndDetected { get; set; }

        [JsonProperty("speech.phrase")]
        public string Phrase { get; set; }

        [JsonProperty("turn.end")]
        public string End { get; set; }

        public TelemetryData()
        {
            // Starts empty so each hypothesis timestamp can be appended without a null check.
            Hypothesis = new List<string>();
        }
    }
}
