/*
 * Disposable websocket client contract: open a URL with an optional origin and custom headers,
 * send text or binary messages either synchronously or asynchronously, close, and watch the
 * Opened, MessageReceived, Error and Closed events.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WelvaDex.Core.Websocket.Events;

namespace WelvaDex.Core.Websocket
{
    public interface IWebSocketClient : IDisposable
    {
        event EventHandler<ClosedEventArgs> Closed;
        event EventHandler<OpenedEventArgs> Opened;
        event EventHandler<MessageReceivedEventArgs> MessageReceived;
        event EventHandler<Events.ErrorEventArgs> Error;
        WebSocketState State { get; }
        Task Open(string url, string origin = null, params KeyValuePair<string, string>[] customHeaders);
        void Send(string message);
        void Send(byte[] binaryMessage);
        Task SendAsync(string message);
        Task SendAsync(byte[] binaryMessage);
        void Close();
    }

    /// <summary>
    /// The zero default is closed, not none, so an uninitialized WebSocketState value reads as
    /// closed.
    /// </summary>
    public enum WebSocketState
    {
        closed = 0,

        closing = 1,

        connecting = 2,

        none = 3,

        open = 4
    }
}
