using WelvaDex.Core.Audio;
using WelvaDex.Core.Transcription.Events.Client;
using WelvaDex.Core.Transcription.Messages;
using static WelvaDex.Core.Transcription.Messages.Headers;
using WelvaDex.Core.Transcription.Messages.Payloads;
using WelvaDex.Core.Transcription.Models;
using WelvaDex.Core.Transcription.Responses;
using WelvaDex.Core.Utils;
using WelvaDex.Core.Utils.IO;
using WelvaDex.Core.Websocket;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;

namespace WelvaDex.Core.Transcription
{
    /// <summary>
    /// Owns one websocket connection and one audio stream. Server messages drive the session
    /// lifecycle: TurnStart creates a session, TurnEnd sends its telemetry, and StartAsync or Stop
    /// flush any session still pending.
    /// </summary>
    public class TranscriptorClient : IDisposable
    {
        IStream _audioStream;
        IWebSocketClient _websocketClient;
        IFileSystem _fileSystem;
        TranscriptionSession CurrentSession;
        private readonly IAuthorizationProvider authorizationProvider;
        ISpeechServiceMetadataProvider metadataProvider;
        DateTime openRequestDate;
        DateTime establishedConnectionDate;

        /// <summary>
        /// Propriété exposant la couche stream audio
        /// </summary>
        public IStream AudioStream
        {
            get
            {
                // Created lazily. The broadcast handler is attached only here, so a stream
                // assigned any other way would send no audio.
                if (_audioStream == null)
                {
                    _audioStream = new SIPAudioStream();
                    AudioStream.Broadcast += AudioStream_OnBroadcast;
                    AudioStream.Error += (sender, e) =>
                     {
                         System.Diagnostics.Trace.WriteLine("Audio Error : " + e.Message);
                     };
                }
                return _audioStream;
            }
            private set { _audioStream = value; }
        }

        /// <summary>
        /// Propriété exposant la couche websocket
        /// </summary>
        public IWebSocketClient WebsocketClient
        {
            get
            {
                if (_websocketClient == null)
                {
                    // Created lazily with its four handlers attached. After Stop clears the field,
                    // the next access builds a fresh client with fresh handlers.
                    _websocketClient = WelvaDex.Core.Websocket.WebSocketFactory.GetNew();

                    _websocketClient.Opened += this.WebsocketClient_Opened;
                    _websocketClient.Closed += this.WebsocketClient_Closed;
                    _websocketClient.MessageReceived += this.WebsocketClient_OnMessageReceived;
                    _websocketClient.Error += WebsocketClient_Error;
                }
                return _websocketClient;
            }
        }

        /// <summary>
        /// Propriété exposant la couche système de fichier
        /// </summary>
        public IFileSystem FileSystemInstance
        {
            get
            {
                if (_fileSystem == null)
                {
                    _fileSystem = FileSystemFactory.Get();
                }
                return _fileSystem;
            }
        }

        /// <summary>
        /// Evênement déclenché lorsqu'une indication de transcription partielle de la phrase dictée est reçue
        /// </summary>
        public event EventHandler<SpeechHypothesisEventArgs> HypothesisReceived;

        /// <summary>
        /// Evênement déclenché lorsqu'une transcription complête de la phrase dictée est reçue
        /// </summary>
        public event EventHandler<SpeechPhraseEventArgs> PhraseReceived;

        /// <summary>
        /// Evênement déclenché lorsque la connexion a été ouverte et configurée légitimement
        /// </summary>
        public event EventHandler<ClientReadyEventArgs> ClientReady;

        /// <summary>
        /// Evênement déclenché lorsque la reconnaissance vocale démarre
        /// </summary>
        public event EventHandler<RecognitionBeginEventArgs> RecogntionBegin;

        /// <summary>
        /// Evênement déclenché lorsque la reconnaissance vocale se termine
        /// </summary>
        public event EventHandler<RecognitionEndEventArgs> RecogntionEnd;

        /// <summary>
        /// Evênement déclenché lorsqu'une voix est détectée
        /// </summary>
        public event EventHandler<VoiceDetectedEventArgs> VoiceDetected;

        /// <summary>
        /// Evênement déclenché lorsque la voix n'est plus détectée
        /// </summary>
        public event EventHandler<VoiceNoLongerDetectedEventArgs> VoiceNoLongerDetected;

        /// <summary>
        /// Evênement déclenché lorsque l'on atteint le timeout sur l'écoute de silence
        /// </summary>
        public event EventHandler<SilenceTimeoutDetectedEventArgs> SilenceTimeoutDetected;

        /// <summary>
        /// Evênement déclenché lorsque la connexion est fermée
        /// </summary>
        public event EventHandler<ConnectionClosedEventArgs> ConnectionClosed;

        /// <summary>
        /// Indique si la reconnaissance vocale est en cours
        /// </summary>
        public bool IsWorking => AudioStream?.Active ?? false;

        /// <summary>
        /// Creation of a new instance of Transcriptor
        /// </summary>
        /// <returns>Transcriptor instance</returns>
        public static TranscriptorClient CreateInstance(IAuthorizationProvider authorizationProvider, ISpeechServiceMetadataProvider metadataProvider)
        {
            return new TranscriptorClient(authorizationProvider, metadataProvider);
        }

        object facLocker = new object();
        bool firstAudioChunk = true;
        /// <summary>
        /// Reading this property consumes it. Only the first read after a reset returns true, and
        /// the lock stops two concurrent broadcasts from both claiming the first chunk.
        /// </summary>
        public bool FirstAudioChunk
        {
            get
            {
                // Fast path once the flag has been cleared, which skips the lock on every later
                // chunk.
                if (!firstAudioChunk)
                    return firstAudioChunk;

                lock (facLocker)
                {
                    try
                    {
                        return firstAudioChunk;
                    }
                    finally
                    {
                        firstAudioChunk = false;
                    }
                }
            }
        }

        /// <summary>
        /// Constructeur de TranscriptorClient
        /// </summary>
        private TranscriptorClient(IAuthorizationProvider authorizationProvider, ISpeechServiceMetadataProvider metadataProvider)
        {
            this.authorizationProvider = authorizationProvider ?? throw new ArgumentNullException(nameof(authorizationProvider));
            this.metadataProvider = metadataProvider;
        }

        /// <summary>
        /// Méthode déclenchée lorque le websocket est fermé
        /// </summary>
        /// <param name="sender">Objet silencieux</param>
        /// <param name="e">Web Socket EventArgs</param>
        private void WebsocketClient_Closed(object sender, WelvaDex.Core.Websocket.Events.ClosedEventArgs e)
        {
            // Purge de la couche stream
            if (AudioStream != null && AudioStream.Active)
            {
                AudioStream.Stop(true);
            }

            ConnectionClosed?.Invoke(this, new ConnectionClosedEventArgs(e.Code, e.Reason));
        }

        private void WebsocketClient_Error(object sender, WelvaDex.Core.Websocket.Events.ErrorEventArgs e)
        {
            MessagingServiceFactory.Current.SendMessage<Exception>("cognitive.connectionError", e.Exception);
        }

        /// <summary>
        /// Méthode déclenchée lorque le websocket est ouvert
        /// </summary>
        /// <param name="sender">Objet silencieux</param>
        /// <param name="e">Web Socket EventArgs</param>
        private async void WebsocketClient_Opened(object sender, WelvaDex.Core.Websocket.Events.OpenedEventArgs e)
        {
            // This timestamp and openRequestDate together become the connection metric of the next
            // session.
            establishedConnectionDate = DateTime.Now;
            // ClientReady is raised once the config send completes, even if that send faulted,
            // because ContinueWith does not inspect the task's outcome.
            await ConfigureConnection().ContinueWith(t => { ClientReady?.Invoke(this, new ClientReadyEventArgs()); }).ConfigureAwait(false);
        }

        /// <summary>
        /// Méthode d'ouverture de la connexion websocket
        /// </summary>
        public async Task InitializeClient()
        {
            try
            {
                // Resets the flag so the first chunk on this new connection carries the audio
                // headers again.
                firstAudioChunk = true;
                string token = await authorizationProvider.GetAuthorizationTokenAsync().ConfigureAwait(false);
                // A new connection id is taken before opening so the X-ConnectionId header and the
                // session metrics match this connection.
                metadataProvider.RenewConnectionId();
                openRequestDate = DateTime.Now;
                await this.WebsocketClient.Open(
                    metadataProvider.ServiceUri.ToString(),
                    metadataProvider.Origin,
                    new KeyValuePair<string, string>("Authorization", "Bearer " + token),
                    new KeyValuePair<string, string>("X-ConnectionId", metadataProvider.ConnectionId)
                    );
            }
            catch (Exception e)
            {
                // Every failure, including the token fetch, surfaces as WebsocketOpenException.
                throw new Websocket.Exceptions.WebsocketOpenException(e);
            }
        }

        /// <summary>
        /// Méthode permettant d'envoyer le message de configuration de la connexion websocket
        /// </summary>
        async Task ConfigureConnection()
        {
            await new TextMessage<ConfigPayload>(new ConfigPayload(metadataProvider.OsName, metadataProvider.OsVersion), null).SendDatasAsync(WebsocketClient).ConfigureAwait(false);
        }

        /// <summary>
        /// Méthode déclenchée lors de la capture par le stream audio d'une portion de son
        /// Au premier envoi sont ajoutées les informations d'encodage audio et de sample rate
        /// </summary>
        /// <param name="sender">Objet silencieux</param>
        /// <param name="e">Broadcast EventArgs</param>
        private async void AudioStream_OnBroadcast(object sender, BroadcastEventArgs e)
        {
            // Audio captured before TurnStart has created a session is dropped, because the
            // message needs the session's request id.
            if (e?.Stream == null || WebsocketClient == null || WebsocketClient.State != WebSocketState.open || CurrentSession == null)
                return;

            await new BinaryMessage(
                FirstAudioChunk ? Audio.Utils.SetHeaders(e.Stream,1,16000) : e.Stream,
                CurrentSession.RequestId
                ).SendDatasAsync(WebsocketClient).ConfigureAwait(false);
        }

        /// <summary>
        /// Méthode déclenchée lors de la réception d'un message par le websocket
        /// </summary>
        /// <param name="sender">Objet silencieux</param>
        /// <param name="e">WebSocketMessage EventArgs</param>
        private void WebsocketClient_OnMessageReceived(object sender, WelvaDex.Core.Websocket.Events.MessageReceivedEventArgs e)
        {
            using (MessageReader messageReader = new MessageReader(e.Message))
            {
                try
                {
                    if (messageReader.Path == PathKind.none)
                        return;

                    // TurnStart is skipped because it is the message that replaces CurrentSession.
                    // Metrics are recorded on the session that existed before the switch.
                    if (messageReader.Path != PathKind.TurnStart)
                        CurrentSession?.TreatMetrics(messageReader);

                    switch (messageReader.Path)
                    {
                        case PathKind.TurnStart:
                            turnStartMethod(messageReader);
                            break;

                        case PathKind.TurnEnd:
                            turnEndMethod(messageReader);
                            break;

                        case PathKind.SpeechStartDetected:
                            speechStartMethod(messageReader);
                            break;

                        case PathKind.SpeechEndDetected:
                            // If CurrentSession is null this throws, and the catch below reports
                            // the error.
                            CurrentSession.SetEndMicrophoneMetric(DateTime.Now);
                            speechEndMethod(messageReader);
                            break;

                        case PathKind.SpeechHypothesis:
                            speechHypothesis(messageReader);
                            break;

                        case PathKind.SpeechPhrase:
                            speechPhrase(messageReader);
                            break;
                    }
                }
                catch (Exception exc)
                {
                    // Interpretation errors are reported rather than rethrown, so the socket's
                    // receive handler keeps running.
                    Application.Current.PropagateException(
                        new System.Exception("Cognitive Service - Error occurred during message interpretation", exc),
                        new Dictionary<string, string>(){
                            { "WebsocketMSMethod", "Receive" },
                            { "WebsocketMSMessagePage", messageReader.Path.ToString() },
                            { "WebsocketMSMessage", e.Message }
                        });
                }
            }
        }

        /// <summary>
        /// Traitement du message signifiant le dpébut de la reconnaissance vocale
        /// </summary>
        /// <param name="message">MessageReader content le message WebSocket</param>
        void turnStartMethod(MessageReader message)
        {
            // Each TurnStart replaces the session. Any telemetry the old session had not sent is
            // discarded.
            CurrentSession = TranscriptionSession.CreateSession(metadataProvider, message.RequestID, openRequestDate, establishedConnectionDate);
            CurrentSession.SetStartMicrophoneMetric(DateTime.Now);

            RecogntionBegin?.Invoke(this, new RecognitionBeginEventArgs(message.RequestID, DateTime.Now));
        }

        /// <summary>
        /// Traitement du message signifiant la fin de la reconnaissance vocale
        /// </summary>
        /// <param name="message">MessageReader content le message WebSocket</param>
        void turnEndMethod(MessageReader message)
        {
            CurrentSession?.SendTelemetry(WebsocketClient);
            RecogntionEnd?.Invoke(this, new RecognitionEndEventArgs(message.RequestID, DateTime.Now));
        }

        /// <summary>
        /// Traitement du message signifiant qu'une voix a été détectée
        /// </summary>
        /// <param name="message">MessageReader content le message WebSocket</param>
        void speechStartMethod(MessageReader message)
        {
            VoiceDetected?.Invoke(this, new VoiceDetectedEventArgs(message.RequestID));
        }

        /// <summary>
        /// Traitement du message signifiant qu'il n'y a plus de voix détectée
        /// </summary>
        /// <param name="message">MessageReader content le message WebSocket</param>
        void speechEndMethod(MessageReader message)
        {
            VoiceNoLongerDetected?.Invoke(this, new VoiceNoLongerDetectedEventArgs(message.RequestID));
        }

        /// <summary>
        /// Traitement du message signifiant une transcription partielle
        /// </summary>
        /// <param name="message">MessageReader content le message WebSocket</param>
        void speechHypothesis(MessageReader message)
        {
            HypothesisReceived?.Invoke(this, new SpeechHypothesisEventArgs(message.RequestID, message.GetBodyObject<SpeechHypothesisReponse>()?.Text));
        }

        /// <summary>
        /// Traitement du message signifiant une transcription complète
        /// </summary>
        /// <param name="message">MessageReader content le message WebSocket</param>
        void speechPhrase(MessageReader message)
        {
            SpeechPhraseBase phrase = null;

            // A WantedAlternatives value of zero selects the simple format. Any other value
            // expects the NBest detailed format.
            if (metadataProvider.WantedAlternatives == 0)
                phrase = message.GetBodyObject<SimpleSpeechPhraseResponse>();
            else
                phrase = message.GetBodyObject<DetailedSpeechPhraseResponse>();

            // An initial silence timeout raises only SilenceTimeoutDetected and no PhraseReceived,
            // and it keeps the current request id.
            if (phrase.RecognitionStatus == SpeechPhraseBase.Status.InitialSilenceTimeout)
            {
                SilenceTimeoutDetected?.Invoke(this, new SilenceTimeoutDetectedEventArgs(message.RequestID));
                return;
            }

            // The id is renewed before the event. The event args still carry the message's id,
            // while later audio is sent under the new one.
            CurrentSession.RenewRequestId();

            PhraseReceived?.Invoke(
                this,
                new SpeechPhraseEventArgs(
                    message.RequestID,
                    phrase.RecognitionStatus == SpeechPhraseBase.Status.Success,
                    phrase.GetPhrase(),
                    phrase.GetAlternatives()?.Select(e => new PhraseAlternative(e.Confidence, e.Display))));
        }

        /// <summary>
        /// Méthode de démarrage de l'enregistrement audio à partir de l'API
        /// </summary>
        public async Task StartAsync()
        {
            // Flushes the previous turn's telemetry before a new start and clears the session, so
            // audio is not sent until the next TurnStart.
            if (CurrentSession != null)
            {
                CurrentSession.SendTelemetry(WebsocketClient);
                CurrentSession = null;
            }

            // Renvoi d'un message indiquant le démarrage de l'audio pour l'API
            await new TextMessage<StartAudioPayload>(new StartAudioPayload(), null).SendDatasAsync(WebsocketClient).ConfigureAwait(false);

            // Démarrage de l'audio
            AudioStream.Start();
        }

        /// <summary>
        /// Méthode d'Arret de l'enregistrement audio à partir de l'API
        /// </summary>
        public void Stop()
        {
            if (AudioStream != null)
            {
                if (AudioStream.Active)
                {
                    AudioStream.Stop(true);
                    // The stream is discarded so the next access creates a new one and attaches
                    // its handlers again.
                    _audioStream = null;
                }

                if (WebsocketClient?.State == WebSocketState.open)
                {
                    CurrentSession?.SendTelemetry(WebsocketClient);
                }
            }

            if (WebsocketClient != null)
            {
                WebsocketClient.Close();

                // Waits at most 15 × 250 ms, about 3.75 s, for the close to finish, blocking the
                // calling thread.
                for (int i = 0; WebsocketClient.State == WebSocketState.closing && i < 15; i++)
                    Task.Delay(250).Wait();

                WebsocketClient.Dispose();
                _websocketClient = null;
            }
            firstAudioChunk = true;
        }

        /// <summary>
        /// The count is never reset, so across repeated Dispose calls the total wait is capped at 7
        /// × 250 ms, about 1.75 s.
        /// </summary>
        int disposingCount = 0;

        public void Dispose()
        {
            // The getter creates a client when none exists, so this check is always true.
            if (WebsocketClient != null)
            {
                if (WebsocketClient.State != WebSocketState.closed)
                {
                    WebsocketClient.Close();
                }
                while (WebsocketClient.State != WebSocketState.closed && disposingCount < 7)
                {
                    Task.Delay(250).Wait();
                    disposingCount++;
                }
                WebsocketClient.Dispose();
            }

            if (AudioStream != null && AudioStream.Active)
            {
                AudioStream.Stop(false);
            }
        }
    }
}
