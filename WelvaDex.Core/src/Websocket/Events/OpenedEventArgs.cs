/*
 * Carries no data and only signals that a websocket connection opened.
 */
using System;
namespace WelvaDex.Core.Websocket.Events
{
    public class OpenedEventArgs : EventArgs
    {
        public OpenedEventArgs()
        {
        }
    }
}
