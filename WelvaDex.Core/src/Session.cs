/*
 * Process-wide user session, created lazily with double-checked locking and discarded on logout so
 * that the next Current access builds a new one. It holds the signed-in user, the current group,
 * the topic and the group member. Group and topic ids are mirrored into Application's LastRun
 * history, and change events are raised. The authorization token is renewed through
 * IAuthentication, either with an external provider or with the last stored email and password. It
 * also owns lazily built websocket and transcription clients. The transcription client forwards
 * its events as messages and restarts itself after silence or an abnormal close.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using WelvaDex.Core.Utils.Auth;
using WelvaDex.Core.InternalWebsockets;
using WelvaDex.Core.Events.Session;
using WelvaDex.Data.Models;
using Xamarin.Forms;
using WelvaDex.Core.Push;
using WelvaDex.Core.Transcription;
using WelvaDex.Core.Transcription.Events.Client;
using WelvaDex.Core.Utils;

namespace WelvaDex.Core
{
    public class Session
    {
        #region Singletons

        /// <summary>
        /// Volatile so that the unlocked first null check sees an instance that was fully published
        /// under the lock.
        /// </summary>
        private static volatile Session _current;
        private static object lockObject = new object();

        public static Session Current
        {
            get
            {
                if (_current == null)
                {
                    lock (lockObject)
                    {
                        if (_current == null)
                        {
                            _current = new Session();
                        }
                    }
                }

                return _current;
            }
        }
        #endregion

        public event EventHandler<TopicChangedEventArgs> OnTopicChanged;
        public event EventHandler<GroupChangedEventArgs> OnGroupChanged;
        public event EventHandler<GroupUserChangeEventArgs> OnGroupUserChanged;

        private IAuthentication authenticationService;
        /// <summary>
        /// Resolved on first use, then reused for the life of this session.
        /// </summary>
        private IAuthentication AuthenticationService
        {
            get
            {
                if (authenticationService == null)
                    authenticationService = DependencyService.Get<IAuthentication>();

                return authenticationService;
            }
        }

        private string authorizationToken;
        /// <summary>
        /// Starts at construction time, so IsValidToken stays false until SetAuthorizationValues
        /// stores a later expiry.
        /// </summary>
        private DateTime authorizationTokenExpiration = DateTime.Now;

        private Session()
        {
        }

        public bool IsValidToken => DateTime.Now < authorizationTokenExpiration;

        /// <summary>
        /// Starts a renewal without waiting when the token is blank or expired by more than a
        /// minute, but only if a user is set. The value returned is whatever is held at that
        /// moment, so it can be the old token or null while renewal runs. Example with expiry
        /// 10:00: at 10:00:30, 10:01 &lt; 10:00:30 is false, so the token is returned without
        /// renewing; at 10:01:30 renewal starts.
        /// </summary>
        public string AuthorizationToken
        {
            get
            {
                if (string.IsNullOrWhiteSpace(authorizationToken)
                    || authorizationTokenExpiration.AddMinutes(1) < DateTime.Now)
                {
                    if (User != null)
                        RenewAuthToken().ConfigureAwait(false);
                }

                return authorizationToken;
            }
        }

        public string BingAPIToken { get; private set; }

        public Group Group { get; private set; }

        public Topic Topic { get; private set; }

        public KeeperUser User { get; private set; }

        public GroupUser GroupUser { get; private set; }

        /// <summary>
        /// Google and Facebook sessions renew by provider and email. Any other provider state falls
        /// back to a NetworkCredential built from the email and the last stored password. The email
        /// comes from User when one is set, otherwise from LastRun. The result is stored through
        /// SetAuthorizationValues, which also moves the IsValidToken cutoff.
        /// </summary>
        public async Task RenewAuthToken()
        {
            var connectedWithExternalProvider = new SignInManager().ConnectedWithExternalProvider();
            var oAuths = new SignInProvider[]
                    {
                        SignInProvider.Google,
                        SignInProvider.Facebook
                    };

            AuthenticationResult result;
            if (oAuths.Contains(connectedWithExternalProvider))
            {
                result = await AuthenticationService.RenewToken(connectedWithExternalProvider, User?.Email ?? Application.Current.LastRun.LastEmail).ConfigureAwait(false);
            }
            else
            {
                result = await AuthenticationService.RenewToken(new NetworkCredential(User?.Email ?? Application.Current.LastRun.LastEmail,
                                                    Application.Current.LastRun.LastPassword)).ConfigureAwait(false);
            }

            SetAuthorizationValues(result.Token, result.ExpirationDate);
        }

        /// <summary>
        /// Stores the member even when it is null, but raises OnGroupUserChanged only for a
        /// non-null member, with the name formatted last name first.
        /// </summary>
        public void SetGroupUser(GroupUser user)
        {
            GroupUser = user;

            if (user == null)
                return;

            OnGroupUserChanged?.Invoke(this, new GroupUserChangeEventArgs($"{user.LastName} {user.FirstName}"));
        }

        /// <summary>
        /// Captures the previous id before replacing Group so the event reports the transition,
        /// e.g. 0 to 42 on a first selection. LastRun.GroupId is written even for null, as 0. The
        /// access counter and the event run only for a non-null group.
        /// </summary>
        public void SetGroup(Group group)
        {
            var previousGroupId = Group?.Id ?? 0;

            Group = group;
            Application.Current.LastRun.GroupId = group?.Id ?? 0;

            if (group == null)
                return;

            Application.Current.LastRun.IncrementAccessToGroup(group?.Id ?? 0);

            if (group == null)
                return;

            OnGroupChanged?.Invoke(this, new GroupChangedEventArgs(previousGroupId, group.Id));
        }

        /// <summary>
        /// Follows the same pattern as SetGroup. For a non-null topic the access counter is keyed
        /// by Group.Id, so a group must already be set before a topic.
        /// </summary>
        public void SetTopic(Topic topic)
        {
            var previousTopicId = Topic?.Id ?? 0;

            Topic = topic;
            Application.Current.LastRun.TopicId = topic?.Id ?? 0;

            if (topic == null)
                return;

            Application.Current.LastRun.IncrementAccessToTopic(Group.Id, topic?.Id ?? 0);

            OnTopicChanged?.Invoke(this, new TopicChangedEventArgs(previousTopicId, topic.Id));
        }

        /// <summary>
        /// The group is set before the topic so the topic's access count is recorded under the new
        /// group.
        /// </summary>
        public void SwitchToGroup(Group group, Topic topic, GroupUser groupUser)
        {
            this.SetGroup(group);
            this.SetTopic(topic);
            this.SetGroupUser(groupUser);
        }

        /// <summary>
        /// Clears all three values and zeroes both LastRun ids. No change events fire, since each
        /// setter returns early on null.
        /// </summary>
        public void ResetGroupAndTopic()
        {
            SetGroup(null);
            SetTopic(null);
            SetGroupUser(null);
        }

        public void SetUser(KeeperUser user)
        {
            User = user;
        }

        public void SetBingAPIToken(string token)
        {
            BingAPIToken = token;
        }

        public void SetAuthorizationValues(string token, DateTime expirationDate)
        {
            authorizationToken = token;
            authorizationTokenExpiration = expirationDate;
        }

        /// <summary>
        /// Closes the websocket client, creating one first if none exists, and unregisters push
        /// before revoking the token. It then clears history, unsets the sign-in provider and logs
        /// out of any Google or Facebook session. Nulling _current makes the next Session.Current
        /// build a fresh session without the cached user or clients.
        /// </summary>
        public async Task LogoutAsync()
        {
            this.InternalWebsocketClient.CloseConnection();
            Push.Notification.CurrentManager.Unregister();

            await AuthenticationService.RevokeTokenAsync(this.AuthorizationToken);

            Application.Current.ClearHistory();
            Application.Current.LastRun.UnsetCurrentSignInProvider();

            var google = DependencyService.Get<IGoogleSignInManager>();
            if (google.IsLoggedIn())
                google.Logout();

            var facebook = DependencyService.Get<IFacebookSignInManager>();
            if (facebook.IsLoggedIn())
                facebook.Logout();

            _current = null;
        }
        #region InternalWebsocket

        private volatile InternalWebsocketClient _internalWebsocketClient;

        /// <summary>
        /// Built on first access through CreateInstance and kept for this session.
        /// </summary>
        public InternalWebsocketClient InternalWebsocketClient
        {
            get
            {
                if (_internalWebsocketClient == null)
                {
                    _internalWebsocketClient = InternalWebsocketClient.CreateInstance();
                }

                return _internalWebsocketClient;
            }
        }
        #endregion

        #region Transcripion

        private TranscriptorClient _transcriptionClient;

        /// <summary>
        /// Built on first access. It uses the Bing token and the user's language (EN-GB when null),
        /// and asks for 6 alternatives, which makes the metadata provider request
        /// format=detailed&amp;nbest=6. User must be set. The token string is captured once here,
        /// so a later SetBingAPIToken does not reach this client. Events are re-sent as messages on
        /// fixed keys so listeners need no reference to the client.
        /// </summary>
        public TranscriptorClient TranscriptionClient
        {
            get
            {
                if (_transcriptionClient == null)
                {
                    _transcriptionClient = TranscriptorClient.CreateInstance(
                        new CognitiveServiceAuthorizationProvider(BingAPIToken),
                        new CognitiveServiceSpeechMetadataProvider(User.Language ?? "EN-GB", 6));

                    _transcriptionClient.ConnectionClosed += _transcriptionClient_ConnectionClosed;
                    _transcriptionClient.SilenceTimeoutDetected += _transcriptionClient_SilenceTimeoutDetected;
                    _transcriptionClient.ClientReady += (sender, e) => MessagingServiceFactory.Current.SendMessage("cognitive.clientReady");
                    _transcriptionClient.PhraseReceived += (sender, e) => MessagingServiceFactory.Current.SendMessage<SpeechPhraseEventArgs>("cognitive.phraseReceived", e);
                    _transcriptionClient.HypothesisReceived += (sender, e) => MessagingServiceFactory.Current.SendMessage<SpeechHypothesisEventArgs>("cognitive.hypothesisReceived", e);
                }

                return _transcriptionClient;
            }
        }

        /// <summary>
        /// Restarts recognition on a background task after a silence timeout, so the event source
        /// is not blocked.
        /// </summary>
        private void _transcriptionClient_SilenceTimeoutDetected(object sender, SilenceTimeoutDetectedEventArgs e)
        {
            Task.Run(async () =>
            {
                await TranscriptionClient.StartAsync();
            });
        }

        /// <summary>
        /// Only abnormal closes while group voice interaction is connected cause a reinitialize and
        /// restart. Normal closes are left alone.
        /// </summary>
        private void _transcriptionClient_ConnectionClosed(object sender, ConnectionClosedEventArgs e)
        {
            if (!e.IsNormalClose && GroupVoiceInteractionFactory.Instance.IsConnected())
            {
                Task.Run(async () =>
                {
                    await TranscriptionClient.InitializeClient();
                    await TranscriptionClient.StartAsync();
                });
            }
        }

        #endregion
    }
}
