/*
 * Wraps a websocket error as an exception. The string constructor wraps the text in a plain
 * Exception, so handlers always read Exception.
 */
using System;

namespace WelvaDex.Core.Websocket.Events
{
    public class ErrorEventArgs : EventArgs
    {
        public Exception Exception { get; private set; }

        public ErrorEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public ErrorEventArgs(string exception) : this(new Exception(exception))
        {
        }
    }
}
