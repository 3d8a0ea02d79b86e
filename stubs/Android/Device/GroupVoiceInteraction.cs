// Stands in for the Android device's SIP client (WelvaDex.Droid GroupVoiceInteraction over PortSIP): one call whose heard audio is a WAV file named on the command line.
using System;
using System.IO;
using System.Threading;
using WelvaDex.Core;

namespace WelvaDex.Stubs.Android.Devices
{
    /// <summary>
    /// Raises the conference events as the PortSIP adapter does: registration on Connect, then
    /// connected, answered and the call's audio (16 kHz mono 16-bit PCM, 20 ms frames in real
    /// time: the file once, then silence) after Join. The state is shared by every instance.
    /// </summary>
    public class GroupVoiceInteraction : IGroupVoiceInteraction
    {
        private const int FRAME_BYTES = 640;

        private static readonly object gate = new object();
        private static ITopicVoiceConferenceEvents events;
        private static bool initialized;
        private static bool registered;
        private static long currentSession;
        private static long lastSession;
        private static string currentRoom = string.Empty;

        /// <summary>
        /// The WAV file heard in the conference; none means silence.
        /// </summary>
        public static string AudioFile { get; set; }

        /// <summary>
        /// Binds the events once; later calls are ignored until CloseConnection.
        /// </summary>
        public void Initialize(ITopicVoiceConferenceEvents topicVoiceConferenceEvents)
        {
            lock (gate)
            {
                if (initialized)
                    return;
                initialized = true;
                events = topicVoiceConferenceEvents;
            }
        }

        public bool IsConnected() => registered;

        public bool Connect(string login, string password, string host)
        {
            lock (gate)
            {
                if (registered)
                    return true;
                if (!initialized)
                    throw new InvalidOperationException("The SIP client is not initialized");
                registered = true;
            }

            Console.WriteLine($"[sip] registered as {login} on {host}");
            ThreadPool.QueueUserWorkItem(_ => events?.RegisterOnServerSuccess(200, "OK", string.Empty));
            return true;
        }

        public void CloseConnection()
        {
            if (!initialized)
                return;

            if (currentSession > 0)
                LeftCurrentRoom();

            lock (gate)
            {
                registered = false;
                initialized = false;
            }

            Console.WriteLine("[sip] unregistered");
        }

        /// <summary>
        /// Calls the room; the room already joined keeps its call, another one ends it first.
        /// </summary>
        public void Join(string roomNumber, JoinOptions options = JoinOptions.none)
        {
            if (currentSession > 0 && !roomNumber.Equals(currentRoom))
                LeftCurrentRoom();
            if (currentSession > 0)
                return;
            if (!registered)
                return;

            var sessionId = Interlocked.Increment(ref lastSession);
            currentSession = sessionId;
            currentRoom = roomNumber;
            Console.WriteLine($"[sip] in room {roomNumber}{(options.HasFlag(JoinOptions.listenOnly) ? " (listening only)" : string.Empty)}, hearing {AudioFile ?? "silence"}");

            var sound = AudioFile == null ? new byte[0] : Wave.ReadPcm16kMono(AudioFile);
            new Thread(() =>
            {
                events?.ConnectToRoomSuccess(sessionId);
                events?.StartToTalkOnConference();
                var clock = System.Diagnostics.Stopwatch.StartNew();
                for (int position = 0; Interlocked.Read(ref currentSession) == sessionId; position += FRAME_BYTES)
                {
                    var frame = new byte[FRAME_BYTES];
                    if (position < sound.Length)
                        Array.Copy(sound, position, frame, 0, Math.Min(FRAME_BYTES, sound.Length - position));
                    events?.OnAudioTransmitted(sessionId, frame, frame.Length);
                    var wait = (position / FRAME_BYTES + 1) * 20 - clock.ElapsedMilliseconds;
                    if (wait > 0)
                        Thread.Sleep((int)wait);
                }
            }) { IsBackground = true, Name = "sip audio" }.Start();
        }

        public void LeftCurrentRoom()
        {
            lock (gate)
            {
                if (currentSession == 0)
                    return;

                currentSession = 0;
                currentRoom = string.Empty;
            }

            Console.WriteLine("[sip] left the room");
        }
    }
}
