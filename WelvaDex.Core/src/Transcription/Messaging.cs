/*
 * Message keys for transcription events: final phrases, hypotheses, session stop, timeout, client
 * readiness and connection errors. All six share the "cognitive." prefix, and each is a distinct
 * string subscribers match on.
 */
namespace WelvaDex.Core.Transcription
{
    public static class Messaging
    {
        public const string TRANSCRIPTION_MESSAGE_RECEIVED = "cognitive.phraseReceived";
        public const string TRANSCRIPTION_HYPOTHESIS_RECEIVED = "cognitive.hypothesisReceived";
        public const string TRANSCRIPTION_STOP_SESSION_RECEIVED = "cognitive.stopSessionReceived";
        public const string TRANSCRIPTION_TIMEOUT_RECEIVED = "cognitive.timeoutReceived";
        public const string TRANSCRIPTION_CLIENT_READY_RECEIVER = "cognitive.clientReady";
        public const string TRANSCRIPTION_CLIENT_CONNECTION_ERROR = "cognitive.connectionError";
    }
}
