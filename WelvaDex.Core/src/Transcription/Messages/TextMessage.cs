/*
 * Sends a JSON payload over the socket as text: the headers, a blank line, then the body.
 */
using WelvaDex.Core.Websocket;
using System.Text;
using System.Threading.Tasks;

namespace WelvaDex.Core.Transcription.Messages
{
    public class TextMessage<TPayloadObject> : MessageBase<string> where TPayloadObject : PayloadBase
    {
        private const string PAYLOAD_ENCODING = "application/json; charset=utf-8";

        /// <summary>
        /// The payload is serialized once here, so later changes to the payload object are not
        /// sent.
        /// </summary>
        public TextMessage(TPayloadObject payload, string requestId = null) : base(payload.Path, payload.GetMessage(), PAYLOAD_ENCODING, requestId)
        {
        }

        private string GetMessage()
        {
            // Headers are rebuilt on each send, so every send carries a fresh timestamp but keeps
            // the same request id.
            string headers = MakeHeaders();

            StringBuilder message = new StringBuilder();
            message.Append(headers);
            message.Append("\r\n");
            message.Append(Payload);

            return message.ToString();
        }

        public override void SendDatas(IWebSocketClient client)
        {
            // When the socket is not open, the message is dropped silently, with no error.
            if (client.State != WebSocketState.open)
            {
                return;
            }

            client.Send(GetMessage());
        }

        public override async Task SendDatasAsync(IWebSocketClient client)
        {
            if (client.State != WebSocketState.open)
            {
                return;
            }

            await client.SendAsync(GetMessage());
        }
    }
}
