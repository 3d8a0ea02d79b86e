/*
 * Raised when opening a websocket fails, with a fixed message and the cause as inner exception. A
 * string cause is first wrapped in a plain Exception.
 */
using System;
namespace WelvaDex.Core.Websocket.Exceptions
{
    public class WebsocketOpenException: Exception
    {
        public WebsocketOpenException(Exception exception) : base("An error ocurred during websocket open", exception)
        {
        }

        public WebsocketOpenException(string exception) : this(new Exception(exception))
        {
        }
    }
}
