/*
 * Event data for a closed websocket, holding the close code and the reason text exactly as given.
 */
using System;
namespace WelvaDex.Core.Websocket.Events
{
    public class ClosedEventArgs : EventArgs
    {
        public short Code { get; private set; }
        public string Reason { get; private set; }

        public ClosedEventArgs(short code, string reason)
        {
            Code = code;
            Reason = reason;
        }
    }
}
