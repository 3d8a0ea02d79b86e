/*
 * Builds the speech configuration message payload, fixing its path to SpeechConfig and
 * serializing, under the JSON key "context", a context made from the caller's system name and
 * version.
 */
using WelvaDex.Core.Transcription.Models;
using Newtonsoft.Json;

namespace WelvaDex.Core.Transcription.Messages.Payloads
{
    public class ConfigPayload : PayloadBase
    {
        public override Headers.PathKind Path
        {
            // SpeechConfig maps to the "speech.config" path name through its PathName attribute.
            get { return Headers.PathKind.SpeechConfig; }
        }

        [JsonProperty("context")]
        public SpeechConfigContext Context { get; private set; }

        /// <summary>
        /// The device type is always reported as "Mobile".
        /// </summary>
        public ConfigPayload(string systemName, string systemVersion)
        {
            Context = new SpeechConfigContext(
                device: "Mobile",
                systemName: systemName,
                systemVersion: systemVersion);
        }
    }
}
