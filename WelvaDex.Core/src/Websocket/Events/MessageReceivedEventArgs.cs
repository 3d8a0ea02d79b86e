/*
 * Carries the text of one received websocket message to event handlers.
 */
using System;

namespace WelvaDex.Core.Websocket.Events
{
    public class MessageReceivedEventArgs : EventArgs
    {
        public string Message { get; private set; }

        public MessageReceivedEventArgs(string message)
        {
            Message = message;
        }
    }
}
