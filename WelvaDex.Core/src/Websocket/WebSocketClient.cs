/*
 * Wraps a ClientWebSocket behind IWebSocketClient and registers it as a Xamarin.Forms dependency.
 * Open connects, raises Opened and starts a background Receive loop on that socket. The loop joins
 * frames into whole messages and raises MessageReceived for text ones. Every way the connection
 * ends goes through OnClosed, which sets State to closed and raises Closed unless State is already
 * closed. Sends are queued one at a time by sendLock, and Close sends a close frame in the
 * background. State is written both by the calling thread and by the receive task.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using WelvaDex.Core.Websocket.Events;
using Xamarin.Forms;

[assembly: Dependency(typeof(WelvaDex.Core.Websocket.WebSocketClient))]

namespace WelvaDex.Core.Websocket
{
    /// <summary>
    /// IWebSocketClient over System.Net.WebSockets; text frames are raised as MessageReceived.
    /// </summary>
    public class WebSocketClient : IWebSocketClient
    {
        private ClientWebSocket socket;
        /// <summary>
        /// One permit, so only one send is in flight on the socket at a time, which ClientWebSocket
        /// requires.
        /// </summary>
        private readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Makes Open's check-and-set of State atomic, so two concurrent Opens cannot both start
        /// connecting.
        /// </summary>
        private readonly object openLock = new object();

        public event EventHandler<ClosedEventArgs> Closed;
        public event EventHandler<OpenedEventArgs> Opened;
        public event EventHandler<MessageReceivedEventArgs> MessageReceived;
        public event EventHandler<Events.ErrorEventArgs> Error;

        /// <summary>
        /// This enum has lowercase members and is not System.Net.WebSockets.WebSocketState. It
        /// moves from none to connecting to open, then to closing or closed, and Open may start
        /// over once it is closed.
        /// </summary>
        public WebSocketState State { get; private set; } = WebSocketState.none;

        public async Task Open(string url, string origin = null, params KeyValuePair<string, string>[] customHeaders)
        {
            // One socket at a time: an Open while connecting or open leaves that socket be.
            lock (openLock)
            {
                if (State == WebSocketState.connecting || State == WebSocketState.open)
                    return;
                State = WebSocketState.connecting;
            }
            // Each Open builds a fresh socket and stores it in the field, so Send, Close and
            // Dispose act on the latest one.
            socket = new ClientWebSocket();
            if (origin != null)
                socket.Options.SetRequestHeader("Origin", origin);
            // Passing null explicitly for customHeaders is treated as no headers.
            foreach (var header in customHeaders ?? new KeyValuePair<string, string>[0])
                socket.Options.SetRequestHeader(header.Key, header.Value);

            try
            {
                // A malformed url makes new Uri throw inside this try, so it is reported just like
                // a failed connection.
                await socket.ConnectAsync(new Uri(url), CancellationToken.None).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // On failure State goes back to closed so a later Open can retry; Error is raised
                // and the exception is rethrown, but Closed is not raised.
                State = WebSocketState.closed;
                Error?.Invoke(this, new Events.ErrorEventArgs(e));
                throw;
            }
            State = WebSocketState.open;
            Opened?.Invoke(this, new OpenedEventArgs());
            // The socket is passed as an argument, so the loop keeps reading this socket even if a
            // later Open replaces the field.
            _ = Task.Run(() => Receive(socket));
        }

        private async Task Receive(ClientWebSocket ws)
        {
            // The 8 KB buffer is reused for every read. For example, a 20000-byte message arrives
            // as reads of 8192, 8192 and 3616 bytes, all appended to the MemoryStream.
            var buffer = new byte[8192];
            try
            {
                // Written out in full because the bare WebSocketState here is this namespace's own
                // enum. If the loop ends without a close frame, control reaches the
                // EndpointUnavailable close below.
                while (ws.State == System.Net.WebSockets.WebSocketState.Open)
                {
                    using (var message = new MemoryStream())
                    {
                        WebSocketReceiveResult result;
                        do
                        {
                            result = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).ConfigureAwait(false);
                            message.Write(buffer, 0, result.Count);
                        }
                        while (!result.EndOfMessage);

                        // The peer's status is used, or NormalClosure when the frame carries none.
                        if (result.MessageType == WebSocketMessageType.Close)
                        {
                            OnClosed((short)(result.CloseStatus ?? WebSocketCloseStatus.NormalClosure), result.CloseStatusDescription);
                            return;
                        }
                        // The bytes are decoded only once the message is complete, so a character
                        // split across frames still decodes. Binary messages are read and dropped.
                        if (result.MessageType == WebSocketMessageType.Text)
                            MessageReceived?.Invoke(this, new MessageReceivedEventArgs(Encoding.UTF8.GetString(message.ToArray())));
                    }
                }
            }
            catch (Exception e)
            {
                // Errors raised after Close began, or after closing, are swallowed; any other
                // error raises Error and then reaches OnClosed.
                if (State == WebSocketState.closed || State == WebSocketState.closing)
                    return;
                Error?.Invoke(this, new Events.ErrorEventArgs(e));
            }
            OnClosed((short)WebSocketCloseStatus.EndpointUnavailable, "Connection lost");
        }

        private void OnClosed(short code, string reason)
        {
            // A second call made once State is closed does nothing.
            if (State == WebSocketState.closed)
                return;
            State = WebSocketState.closed;
            Closed?.Invoke(this, new ClosedEventArgs(code, reason));
        }

        /// <summary>
        /// The blocking forms wrap failures in an AggregateException.
        /// </summary>
        public void Send(string message) => SendAsync(message).Wait();

        public void Send(byte[] binaryMessage) => SendAsync(binaryMessage).Wait();

        /// <summary>
        /// The whole text is encoded as UTF-8 and sent as one frame with endOfMessage set.
        /// </summary>
        public Task SendAsync(string message) => Send(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text);

        public Task SendAsync(byte[] binaryMessage) => Send(binaryMessage, WebSocketMessageType.Binary);

        private async Task Send(byte[] data, WebSocketMessageType type)
        {
            // Waits for any earlier send to finish. Open must have run first so that socket
            // exists, and the finally releases the permit even when the send throws.
            await sendLock.WaitAsync().ConfigureAwait(false);
            try
            {
                await socket.SendAsync(new ArraySegment<byte>(data), type, true, CancellationToken.None).ConfigureAwait(false);
            }
            finally
            {
                sendLock.Release();
            }
        }

        public void Close()
        {
            // Does nothing before Open, while connecting, or when already closing or closed.
            if (socket == null || State != WebSocketState.open)
                return;
            // Setting closing first makes the receive loop swallow the error that closing may
            // provoke.
            State = WebSocketState.closing;
            var ws = socket;
            Task.Run(async () =>
            {
                try
                {
                    await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).ConfigureAwait(false);
                }
                catch (Exception) { }
                // Runs even when sending the close frame failed, so Closed is raised with
                // NormalClosure either way.
                OnClosed((short)WebSocketCloseStatus.NormalClosure, string.Empty);
            });
        }

        public void Dispose()
        {
            // Only disposes the current socket; State and events are left unchanged.
            socket?.Dispose();
        }
    }
}
