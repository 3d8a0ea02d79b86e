/*
 * Exception for failed REST requests whose message depends on the overload. For example, 'Timeout'
 * with description 'no reply' becomes 'Timeout - no reply', and the exception-only overload uses
 * 'REST Request Exception'.
 */
using System;

namespace WelvaDex.Core.REST.Exceptions
{
    public class RequestException : BaseException
    {
        public RequestException(string uri, string message, string description) : base(message + " - " + description)
        {
        }

        public RequestException(string uri, string message, Exception ex) : base(message, ex)
        {
        }

        public RequestException(string uri, string message) : base(message)
        {
        }

        public RequestException(string uri, Exception ex) : base("REST Request Exception", ex)
        {
        }
    }
}
