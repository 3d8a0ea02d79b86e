/*
 * Base for outgoing socket messages: it fixes the path, content type and request id at
 * construction. MakeHeaders turns these into the header block through Headers.Make and stamps the
 * current UTC time on every call. Subclasses supply how the payload is sent, in both blocking and
 * awaitable form.
 */
using WelvaDex.Core.Websocket;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static WelvaDex.Core.Transcription.Messages.Headers;

namespace WelvaDex.Core.Transcription.Messages
{
    public abstract class MessageBase<TPayload> where TPayload : class
    {
        public string RequestId { get; private set; }
        public PathKind Path { get; private set; }
        public string ContentType { get; private set; }

        protected TPayload Payload { get; set; }

        #region Constructor
        protected MessageBase(PathKind path, TPayload payload, string contentType, string requestId = null)
        {
            if (EqualityComparer<TPayload>.Default.Equals(payload))
            {
                throw new ArgumentNullException(nameof(payload));
            }

            Path = path;
            ContentType = contentType;
            // Without a caller id, a fresh GUID is used in its 32-character form with the dashes
            // removed.
            RequestId = requestId ?? Guid.NewGuid().ToString().Replace("-", "");
            Payload = payload;
        }
        #endregion

        // --------------------------------------------------------

        protected string MakeHeaders()
        {
            return Headers.Make(
                path: Path,
                requestId: RequestId,
                contentType: ContentType
            );
        }


        // --------------------------------------------------------

        public abstract Task SendDatasAsync(IWebSocketClient client);
        public abstract void SendDatas(IWebSocketClient client);
    }
}
