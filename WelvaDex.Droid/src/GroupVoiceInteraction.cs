/*
 * Wraps one PortSIP SDK instance, stored on MainApplication.Current, so the app can register with
 * a SIP server and sit in at most one voice room at a time by calling the room number. Call
 * Initialize first to create the SDK with an events listener, then Connect to set it up and
 * register, then Join and LeftCurrentRoom to switch rooms, and CloseConnection to tear it all
 * down. The SDK reference, the registered flag, the active session id and the room name are shared
 * with PortSIPEventsImplementation through MainApplication.Current.
 */
using System;
using WelvaDex.Core;
using WelvaDex.Core.Utils.Device;
using PortSip.Android;
using WelvaDex.Core.Utils;
using PortSIP;

namespace WelvaDex.Droid
{
    public class GroupVoiceInteraction : IGroupVoiceInteraction
    {
        /// <summary>
        /// Passed to initialize as the local IP address; the unspecified address leaves the choice
        /// of interface to the SDK.
        /// </summary>
        private const string AUTO_IP_ADDRESS = "0.0.0.0";

        public void Initialize(ITopicVoiceConferenceEvents topicVoiceConferenceEvents) 
        {
            // An existing SDK is kept, so a second Initialize call does not replace the events
            // listener given the first time.
            if (MainApplication.Current.portSIPSDK != null)
                return;

            ThreadManagerFactory.ExecuteOnMainThread(() =>
            {
                MainApplication.Current.portSIPSDK = new PortSipLib(MainApplication.Current.ApplicationContext, new PortSIPEventsImplementation(topicVoiceConferenceEvents));
            });
        }

        public void CloseConnection()
        {
            if (MainApplication.Current.portSIPSDK == null)
                return;

            // A live session is hung up before unregistering, so the room state fields are cleared
            // as well.
            if (MainApplication.Current.currentCallSession > 0)
                LeftCurrentRoom();

            // The order is unregister, uninitialize, clear the flag, then drop the reference, so a
            // later Initialize builds a fresh SDK and Connect runs its full setup again.
            MainApplication.Current.portSIPSDK.unRegisterServer();
            MainApplication.Current.portSIPSDK.unInitialize();
            MainApplication.Current.isSIPInitialized = false;

            MainApplication.Current.portSIPSDK = null;
        }

        public void Join(string roomNumber, JoinOptions options = JoinOptions.None)
        {
            if (MainApplication.Current.currentCallSession > 0)
            {
                // Joining the room already joined does nothing; any other room first hangs up the
                // current session, which keeps at most one session open.
                if (roomNumber.Equals(MainApplication.Current.currentRoom))
                    return;
                LeftCurrentRoom();
            }

            var sessionId = MainApplication.Current.portSIPSDK.call(roomNumber, true, false);
            // A session id of 0 is treated as a failed call, and the current room state is left
            // untouched.
            if (sessionId == 0)
                return;

            MainApplication.Current.currentCallSession = sessionId;
            MainApplication.Current.currentRoom = roomNumber;

            // With the Mute flag, the session is muted straight after the call is placed, before
            // any answer arrives.
            if (options.HasFlag(JoinOptions.Mute))
                MainApplication.Current.portSIPSDK.muteSession(sessionId, false, true, true, true);
        }

        public void LeftCurrentRoom()
        {
            // A session id of 0 means no room is joined, so there is nothing to hang up.
            if (MainApplication.Current.currentCallSession == 0)
                return;

            MainApplication.Current.portSIPSDK.hangUp(MainApplication.Current.currentCallSession);
            MainApplication.Current.currentCallSession = 0;
            MainApplication.Current.currentRoom = String.Empty;
        }
            
        public bool Connect(string login, string password, string host)
        {
            // The flag is set only after a successful registration, so later calls skip setup and
            // do not apply new credentials.
            if (MainApplication.Current.isSIPInitialized)
                return true;

            MainApplication.Current.portSIPSDK.initialize(TRANSPORT_TYPE.UDP, AUTO_IP_ADDRESS, 10536, PORTSIP_LOG_LEVEL.NONE,
                                                                Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), 1, Application.Current.GetUserAgent(), 0, 0, "","", false);

            // The codec list is cleared first, so G722 is the only audio codec offered.
            MainApplication.Current.portSIPSDK.clearAudioCodec();
            MainApplication.Current.portSIPSDK.addAudioCodec(AUDIOCODEC_TYPE.G722);
            MainApplication.Current.portSIPSDK.setAudioSamples(20, 60);
            MainApplication.Current.portSIPSDK.enable3GppTags(false);
            MainApplication.Current.portSIPSDK.enableVAD(true);
            MainApplication.Current.portSIPSDK.enableAEC(true);
            MainApplication.Current.portSIPSDK.enableANS(true);
            MainApplication.Current.portSIPSDK.enableAGC(true);
            MainApplication.Current.portSIPSDK.setUser(login, "", "", password, "",
                                                       host.ToLower().StartsWith("http://", StringComparison.InvariantCulture) ? new Uri(host).Host : host,
                                                       5060, "", 0, "", 0);

            string key = "YOUR_PORTSIP_LICENSE_KEY";
            var error = MainApplication.Current.portSIPSDK.setLicenseKey(key);
            // These two return codes are reported through PropagateException, but the method keeps
            // going and still tries to register.
            if (error == -60087)
                Application.Current.PropagateException(new Exception("Device user Trial License Key of PortSIP SDK"));
            if (error == -60086)
                Application.Current.PropagateException(new Exception("Invalid PortSIP SDK License Key"));

            error = MainApplication.Current.portSIPSDK.registerServer(3600, 3);
            // On a failed registration the SDK is uninitialized and the flag stays false, so the
            // next Connect repeats the whole setup.
            if (error != (int)PortSIPErrorcode.ECoreErrorNone)
            {
                MainApplication.Current.portSIPSDK.unInitialize();
                return false;
            }

            MainApplication.Current.isSIPInitialized = true;

            return true;
        }

        public bool IsConnected() => MainApplication.Current.isSIPInitialized;
    }
}
