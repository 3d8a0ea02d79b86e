using System;
using WelvaDex.Core.Utils.Device;

namespace WelvaDex.Core.Transcription
{
    /// <summary>
    /// Builds the connection details for the interactive speech recognition socket: URL, origin,
    /// connection id and device information.
    /// </summary>
    public class CognitiveServiceSpeechMetadataProvider : ISpeechServiceMetadataProvider
    {
        private static string WS_URL => Settings.SpeechServiceEndpoint + "/speech/recognition/interactive/cognitiveservices/v1";
        private static string WS_ORIGIN => Settings.SpeechServiceEndpoint.Replace("wss://", "https://").Replace("ws://", "http://");

        private IDeviceInfos deviceInfos;

        /// <summary>
        /// Instantiate a new MS Cognitive Service implementation to provide headers for a new interactive speech
        /// recognition request.
        /// </summary>
        /// <param name="language">Language to use, must be a valid "fr-FR" language like string.</param>
        /// <param name="alternatives">Maximum number of alternatives to return, see <c>SpeechPhraseEventArgs.SelectPhrase</c></param>
        public CognitiveServiceSpeechMetadataProvider(string language, int alternatives = 0)
        {
            // A 32-character hex id without dashes ("N" format); RenewConnectionId replaces it.
            ConnectionId = Guid.NewGuid().ToString("N");
            Language = language;
            WantedAlternatives = alternatives;
            deviceInfos = DeviceInfosFactory.Get();
        }

        /// <summary>
        /// Websocket server origin
        /// </summary>
        public string Origin { get => WS_ORIGIN; }

        /// <summary>
        /// Url to websocket server URL
        /// </summary>
        public Uri ServiceUri
        {
            // Alternatives above zero select the detailed format with nbest. For example, 6 with
            // "EN-GB" gives ?format=detailed&nbest=6&language=EN-GB, and 0 gives format=simple.
            // Language is inserted unescaped.
            get => new Uri($"{WS_URL}?format={(WantedAlternatives > 0 ? $"detailed&nbest={WantedAlternatives}" : "simple")}&language={Language}");
        }

        /// <summary>
        /// Unique client identifier
        /// </summary>
        public string ConnectionId { get; private set; }

        /// <summary>
        /// Number of wanted phrases alternatives
        /// </summary>
        public int WantedAlternatives { get; }

        /// <summary>
        /// Language to use to understand user speech received from microphone
        /// </summary>
        public string Language { get; }

        /// <summary>
        /// Provide current device system name 
        /// </summary>
        public string OsName 
        {
            // Null when no device info implementation is present.
            get => deviceInfos?.GetSystemName();
        }

        /// <summary>
        /// Provide current device version
        /// </summary>
        public string OsVersion
        {
            get => deviceInfos?.GetSystemVersion();
        }

        public void RenewConnectionId()
        {
            ConnectionId = Guid.NewGuid().ToString("N");
        }
    }
}
