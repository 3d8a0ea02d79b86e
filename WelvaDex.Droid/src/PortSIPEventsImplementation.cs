/*
 * Receives the PortSIP SDK callbacks and passes the few that matter for a voice room on to the
 * shared ITopicVoiceConferenceEvents listener. Registration results, call connect, failure, answer
 * and close, and raw audio frames are forwarded. Every other callback is accepted and ignored.
 * Each forward uses a null-conditional call, so a null listener is allowed and simply drops the
 * events. On connect, it also turns on raw audio callbacks for the session held in
 * MainApplication, and that is what makes onAudioRawCallback start firing.
 */
using PortSIP;
using WelvaDex.Core;
using WelvaDex.Core.Utils.Device;

namespace WelvaDex.Droid
{
    public class PortSIPEventsImplementation : IPortSIPEvents
    {
        /// <summary>
        /// Set once in the constructor; the instance handed to GroupVoiceInteraction.Initialize is
        /// the one that receives every event.
        /// </summary>
        private ITopicVoiceConferenceEvents topicVoiceConferenceEvents;

        /// <summary>
        /// The cast gives null when there is no current activity or when that activity is not a
        /// MainActivity.
        /// </summary>
        public MainActivity CurrentActivity => Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity as MainActivity;

        public PortSIPEventsImplementation(ITopicVoiceConferenceEvents topicVoiceConferenceEvents)
        {
            this.topicVoiceConferenceEvents = topicVoiceConferenceEvents;
        }

        public void onRegisterFailure(string statusText, int statusCode, string sipMessage) 
        { 
            // The SDK passes the status text before the code; the listener takes the code first,
            // so the order is swapped here.
            topicVoiceConferenceEvents?.RegisterOnServerFailure(statusCode, statusText, sipMessage); 
        }

        public void onRegisterSuccess(string statusText, int statusCode, string sipMessage)
        {
            topicVoiceConferenceEvents?.RegisterOnServerSuccess(statusCode, statusText, sipMessage);
        }
        public void onInviteClosed(long sessionId)
        {
            topicVoiceConferenceEvents?.ConferenceClosed(sessionId);
        }
        public void onInviteConnected(long sessionId)
        {
            // The listener is told about the connection before the audio stream callback is
            // switched on.
            topicVoiceConferenceEvents?.ConnectToRoomSuccess(sessionId);

            ThreadManagerFactory.ExecuteOnMainThread(() =>
            {
                // Uses the stored currentCallSession rather than the sessionId argument, and does
                // so on the main thread. Local-mix mode turns on the raw audio delivered to
                // onAudioRawCallback.
                MainApplication.Current.portSIPSDK.enableAudioStreamCallback(MainApplication.Current.currentCallSession, true, AUDIOSTREAM_CALLBACK_MODE.AUDIOSTREAM_LOCAL_MIX);
            });
        }
        public void onInviteFailure(long sessionId, string reason, int code, string sipMessage)
        {
            // The integer SIP code is turned into a string and put before the reason, to match the
            // listener's parameter order.
            topicVoiceConferenceEvents?.ConnectToRoomFailure(sessionId, code.ToString(), reason, sipMessage);
        }
        public void onInviteAnswered(long sessionId, string callerDisplayName, string caller, string calleeDisplayName, string callee, string audioCodecNames, string videoCodecNames, bool existsAudio, bool existsVideo, string sipMessage)
        {
            // The caller, codec and media details are dropped; the listener only learns that
            // talking can begin.
            topicVoiceConferenceEvents?.StartToTalkOnConference();
        }
        public void onSendingRtpPacket(long sessionId, bool isAudio, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] RTPPacket, int packetSize)
        {
        }

        public void onAudioRawCallback(long sessionId, int callbackType, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] data, int dataLength, int samplingFreqHz)
        {
            // Forwards the session id, the buffer and its length; callbackType and samplingFreqHz
            // are not passed on, so the listener has to assume the format.
            topicVoiceConferenceEvents?.OnAudioTransmitted(sessionId, data, dataLength);
        }

        /// <summary>
        /// From here down, the signaling, transfer, presence, messaging, hold and video callbacks
        /// are accepted with empty bodies, so those SDK events have no effect in the app.
        /// </summary>
        public void onReceivedSignaling(long sessionId, string signaling)
        {
        }
        public void onACTVTransferFailure(long sessionId, string reason, int code)
        {
        }
        public void onACTVTransferSuccess(long sessionId)
        {
        }
        public void onInviteBeginingForward(string forwardTo)
        {
        }
        public void onInviteTrying(long sessionId)
        {
        }
        public void onDialogStateUpdated(string BLFMonitoredUri, string BLFDialogState, string BLFDialogId, string BLFDialogDirection)
        {
        }
        public void onInviteIncoming(long sessionId, string callerDisplayName, string caller, string calleeDisplayName, string callee, string audioCodecNames, string videoCodecNames, bool existsAudio, bool existsVideo, string sipMessage)
        {
        }
        public void onInviteRinging(long sessionId, string statusText, int statusCode, string sipMessage)
        {
        }
        public void onInviteSessionProgress(long sessionId, string audioCodecNames, string videoCodecNames, bool existsEarlyMedia, bool existsAudio, bool existsVideo, string sipMessage)
        {
        }
        public void onInviteUpdated(long sessionId, string audioCodecNames, string videoCodecNames, bool existsAudio, bool existsVideo, string sipMessage)
        {
        }
        public void onPlayAudioFileFinished(long sessionId, string fileName)
        {
        }
        public void onPlayVideoFileFinished(long sessionId)
        {
        }
        public void onPresenceOffline(string fromDisplayName, string from)
        {
        }
        public void onPresenceOnline(string fromDisplayName, string from, string stateText)
        {
        }
        public void onPresenceRecvSubscribe(long subscribeId, string fromDisplayName, string from, string subject)
        {
        }
        public void onReceivedRefer(long sessionId, int referId, string to, string referFrom, string referSipMessage)
        {
        }
        public void onReceivedRTPPacket(long sessionId, bool isAudio, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] RTPPacket, int packetSize)
        {
        }
        public void onRecvDtmfTone(long sessionId, int tone)
        {
        }
        public void onRecvInfo(string infoMessage)
        {
        }
        public void onRecvMessage(long sessionId, string mimeType, string subMimeType, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] messageData, int messageDataLength)
        {
        }
        public void onRecvNotifyOfSubscription(long sessionId, string notifyMessage, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] messageData, int messageDataLength)
        {
        }
        public void onRecvOptions(string optionsMessage)
        {
        }
        public void onRecvOutOfDialogMessage(string fromDisplayName, string from, string toDisplayName, string to, string mimeType, string subMimeType, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] messageData, int messageDataLength)
        {
        }
        public void onReferAccepted(long sessionId)
        {
        }
        public void onReferRejected(long sessionId, string reason, int code)
        {
        }
        public void onRemoteHold(long sessionId)
        {
        }
        public void onRemoteUnHold(long sessionId, string audioCodecNames, string videoCodecNames, bool existsAudio, bool existsVideo)
        {
        }
        public void onSendingSignaling(long sessionId, string signaling)
        {
        }
        public void onSendMessageFailure(long sessionId, long messageId, string reason, int code)
        {
        }
        public void onSendMessageSuccess(long sessionId, long messageId)
        {
        }
        public void onSendOutOfDialogMessageFailure(long messageId, string fromDisplayName, string from, string toDisplayName, string to, string reason, int code)
        {
        }
        public void onSendOutOfDialogMessageSuccess(long messageId, string fromDisplayName, string from, string toDisplayName, string to)
        {
        }
        public void onSubscriptionFailure(long subscribeId, int statusCode)
        {
        }
        public void onSubscriptionTerminated(long subscribeId)
        {
        }
        public void onTransferRinging(long sessionId)
        {
        }
        public void onTransferTrying(long sessionId)
        {
        }
        public void onVideoDecoderCallback(long sessionId, int width, int height, int framerate, int bitrate)
        {
        }
        /// <summary>
        /// Returns 0 without touching the video frame.
        /// </summary>
        public int onVideoRawCallback(long sessionId, int callbackType, int width, int height, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] data, int dataLength)
        {
            return 0;
        }
        public void onWaitingFaxMessage(string messageAccount, int urgentNewMessageCount, int urgentOldMessageCount, int newMessageCount, int oldMessageCount)
        {
        }
        public void onWaitingVoiceMessage(string messageAccount, int urgentNewMessageCount, int urgentOldMessageCount, int newMessageCount, int oldMessageCount)
        {
        }
        /// <summary>
        /// A second onReceivedRefer with a long referId, and below it an onRecvOutOfDialogMessage
        /// that also takes a sipMessage; both are ignored like their counterparts above.
        /// </summary>
        public void onReceivedRefer(long sessionId, long referId, string to, string referFrom, string referSipMessage)
        {
        }
        public void onRecvOutOfDialogMessage(string fromDisplayName, string from, string toDisplayName, string to, string mimeType, string subMimeType, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] messageData, int messageDataLength, string sipMessage)
        {
        }        
    }
}
