/*
 * Exception that keeps the raw response text in ResponseString, set by each of the three
 * constructors, next to whatever each overload hands to BaseException.
 */
using System;

namespace WelvaDex.Core.REST.Exceptions
{
    public class ReadResponseException : BaseException
    {
        public string ResponseString { get; private set; }

        public ReadResponseException(string response, string message, Exception ex) : base(message)
        {
            ResponseString = response;
        }

        public ReadResponseException(string response, string message) : base(message)
        {
            ResponseString = response;
        }

        public ReadResponseException(string response, Exception ex) : base(ex)
        {
            ResponseString = response;
        }
    }
}
