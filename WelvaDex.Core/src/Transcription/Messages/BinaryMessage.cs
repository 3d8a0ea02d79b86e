/*
 * Wraps a byte array, audio by default, as a binary websocket message tagged audio/x-wav with a
 * request id. GetDatasToTransport lays it out as one frame: the header length, the UTF-8 headers
 * from MakeHeaders, then the payload. Both send methods check the client state before passing that
 * frame to the client.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using static WelvaDex.Core.Transcription.Messages.Headers;
using WelvaDex.Core.Websocket;
using Newtonsoft.Json;
using Be.IO;
using System.Linq;
using System.Collections.Generic;

namespace WelvaDex.Core.Transcription.Messages
{
    public class BinaryMessage : MessageBase<byte[]>
    {
        const string BINARY_ENCODING = "audio/x-wav";

        public BinaryMessage(byte[] bytes, string requestId, PathKind path = PathKind.Audio) :
            base(path, bytes, BINARY_ENCODING, requestId)
        {
        }

        internal byte[] GetDatasToTransport()
        {
            byte[] headers = Encoding.UTF8.GetBytes(MakeHeaders());

            // The buffer is sized exactly for the frame, so the fixed-capacity MemoryStream is
            // filled without growing; e.g. 120 header bytes and 3200 payload bytes give 3322
            // bytes.
            using (var stream = new MemoryStream(new byte[2 + headers.Length + (Payload?.Length ?? 0)]))
            {
                using (BeBinaryWriter writer = new BeBinaryWriter(stream))
                {
                    writer.Seek(0, SeekOrigin.Begin);
                    // The length prefix is written big-endian in bytes 0 and 1, so the headers
                    // start at offset 2 and the payload comes right after them.
                    writer.Write((short)headers.Length);

                    for (int i = 0; i < headers.Length; i++)
                    {
                        writer.Seek(2 + i, SeekOrigin.Begin);
                        writer.Write(headers[i]);
                    }

                    for (int i = 0; i < Payload.Length; i++)
                    {
                        writer.Seek(2 + headers.Length + i, SeekOrigin.Begin);
                        writer.Write(Payload[i]);
                    }
                    writer.Flush();

                    return stream.ToArray();
                }
            }
        }

        public override async Task SendDatasAsync(IWebSocketClient client)
        {
            // A missing, closing or closed socket is reported through PropagateException and the
            // message is dropped without throwing.
            if (client == null || new[] { WebSocketState.closing, WebSocketState.closed }.Contains(client.State))
            {
                Application.Current.PropagateException(
                       new System.Exception("Unable to write data on a closed websocket"),
                       new Dictionary<string, string>(){
                            { "MessageKind", Path.ToString() }
                       });
                return;
            }

            if (client.State == WebSocketState.connecting)
            {
                int openingTimeout = 0;
                // Polls every 500 ms; after the 11th wait (about 5.5 s) it reports and gives up,
                // otherwise it sends once the state leaves connecting.
                while (client.State == WebSocketState.connecting)
                {
                    await Task.Delay(500);
                    openingTimeout++;
                    if (openingTimeout > 10)
                    {
                        Application.Current.PropagateException(
                           new System.Exception("Unable to write data on a closed websocket"),
                           new Dictionary<string, string>(){
                                { "MessageKind", Path.ToString() }
                           });
                        return;
                    }
                     
                }
            }
                

            await client.SendAsync(GetDatasToTransport());
        }

        /// <summary>
        /// Unlike the async path, this neither waits nor reports: any state but open silently drops
        /// the frame.
        /// </summary>
        public override void SendDatas(IWebSocketClient client)
        {
            if (client.State != WebSocketState.open)
                return;

            client.Send(GetDatasToTransport());
        }
    }
}
