/*
 * Immutable event data pairing an ErrorKind with a message, both set once by the constructor.
 */
using System;
namespace WelvaDex.Core.Push.Events
{
    public class ErrorEventArgs : EventArgs
    {
        public ErrorKind Kind { get; }
        public string Message { get; }

        public ErrorEventArgs(ErrorKind kind, string message)
        {
            Kind = kind;
            Message = message;
        }
    }
}
