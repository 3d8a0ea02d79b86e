/*
 * Payload with no fields of its own, sent under the audio path.
 */
using static WelvaDex.Core.Transcription.Messages.Headers;

namespace WelvaDex.Core.Transcription.Messages.Payloads
{
    public class StartAudioPayload : PayloadBase
    {
        public override PathKind Path => PathKind.Audio;
    }
}
