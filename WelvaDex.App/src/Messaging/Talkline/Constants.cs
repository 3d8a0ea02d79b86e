/*
 * Four string constants for talkline messages under the talkline prefix: open, close, ready and
 * stopped.
 */
namespace WelvaDex.App.Messaging.Talkline
{
    public static class Constants
    {
        public const string OPEN_TALKLINE_MESSAGE = "talkline.open";
        public const string CLOSE_TALKLINE_MESSAGE = "talkline.close";
        public const string TALKLINE_READY_MESSAGE = "talkline.readyToTranscript";
        public const string TALKLINE_STOPPED_MESSAGE = "talkline.stopped";
    }
}
