
/*
 * Lazily created singleton that receives voice conference callbacks. Every handler is empty except
 * OnAudioTransmitted, which forwards each transmitted audio chunk to the current transcription
 * client's stream.
 */
namespace WelvaDex.Core.Audio
{
    public class TopicVoiceConferenceEvents : ITopicVoiceConferenceEvents
    {
        private static volatile TopicVoiceConferenceEvents _instance;

        public static TopicVoiceConferenceEvents Get()
        {
            if (_instance == null)
            {
                _instance = new TopicVoiceConferenceEvents();
            }

            return _instance;
        }

        private TopicVoiceConferenceEvents()
        {
        }

        public void ConferenceClosed(long sessionId)
        {
        }

        public void ConnectToRoomFailure(long sessionId, string code, string reason, string message)
        {
        }

        public void ConnectToRoomSuccess(long sessionId)
        {
        }

        /// <summary>
        /// The as-cast combined with ?. turns the call into a no-op when the stream is null or is
        /// another IStream type.
        /// </summary>
        public void OnAudioTransmitted(long sessionId, byte[] data, int dataLength)
        {
            (Application.Current.Session.TranscriptionClient.AudioStream as SIPAudioStream)?.PushData(data, dataLength);
        }

        public void RegisterOnServerFailure(int statusCode, string statusText, string sipMessage)
        {
        }

        public void RegisterOnServerSuccess(int statusCode, string statusText, string sipMessage)
        {
        }

        public void StartToTalkOnConference()
        {
        }
    }
}
