/*
 * Callbacks a voice layer raises: the SIP registration result with status code, text and raw
 * message, room connection success or failure per session, conference closure, talk start, and
 * each transmitted audio chunk with its valid length.
 */
namespace WelvaDex.Core
{
    public interface ITopicVoiceConferenceEvents
    {
        void RegisterOnServerFailure(
            int statusCode,
            string statusText,
            string sipMessage);

        void RegisterOnServerSuccess(
            int statusCode,
            string statusText,
            string sipMessage);

        void ConferenceClosed(long sessionId);

        void ConnectToRoomSuccess(long sessionId);

        void ConnectToRoomFailure(
            long sessionId,
            string code,
            string reason,
            string message);

        void StartToTalkOnConference();

        void OnAudioTransmitted(long sessionId, byte[] data, int dataLength);
    }
}
