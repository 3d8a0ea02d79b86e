using System;
namespace WelvaDex.Core.Transcription
{
    /// <summary>
    /// Metadata for the speech recognition connection, sent in the speech.config message.
    /// </summary>
    public interface ISpeechServiceMetadataProvider
    {
        /// <summary>
        /// URI origin.  The client will add this as the Origin header.
        /// </summary>
        /// <example>https://cris.ai</example>
        string Origin { get; }

        /// <summary>
        /// The service URI to connect to.
        /// </summary>
        /// <example>wss://westus.api.cris.ai/api/speech/recognition/conversation/cognitiveservices/v1</example>
        Uri ServiceUri { get; }

        /// <summary>
        /// Unique connection ID to identify this client connection.  This should be a GUID.
        /// </summary>
        string ConnectionId { get; }

        /// <summary>
        /// Value sent as WantedAlternatives within the speech.context portion of the speech.config message.
        /// </summary>
        /// <example>10</example>
        int WantedAlternatives { get; }

        /// <summary>
        /// Value sent as Language within the speech.config message.
        /// </summary>
        /// <example>en-US</example>
        string Language { get; }

        /// <summary>
        /// Value sent as OsName within the speech.config message.
        /// </summary>
        /// <example>Windows</example>
        string OsName { get; }

        /// <summary>
        /// Value sent as OsVersion within the speech.config message.
        /// </summary>
        /// <example>10.100.1234.5678</example>
        string OsVersion { get; }

        /// <summary>
        /// Renew the connection id when a new connection is created
        /// </summary>
        void RenewConnectionId();
    }
}
