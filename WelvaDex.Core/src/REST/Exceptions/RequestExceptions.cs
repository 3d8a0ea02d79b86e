/*
 * Exception types for failed REST calls, one per HTTP verb, each with three constructors that pass
 * the request URI together with a message, an inner exception or both straight to
 * RequestException. The generic POST and PUT types derive from their non-generic counterparts, so
 * catching PostRequestException or PutRequestException also catches the variants that carry a
 * request model. Those variants add only the RequestData property.
 */
using System;

namespace WelvaDex.Core.REST.Exceptions
{
    public class DeleteRequestException : RequestException
    {
        public DeleteRequestException(string uri, string message) : base(uri, message)
        {
        }

        public DeleteRequestException(string uri, Exception ex) : base(uri, ex)
        {
        }

        public DeleteRequestException(string uri, string message, Exception ex) : base(uri, message, ex)
        {
        }
    }

    /// <summary>
    /// Thrown for GET failures; like the DELETE, POST and PUT types, it adds no state of its own.
    /// </summary>
    public class GetRequestException : RequestException
    {
        public GetRequestException(string uri, string message) : base(uri, message)
        {
        }

        public GetRequestException(string uri, Exception ex) : base(uri, ex)
        {
        }

        public GetRequestException(string uri, string message, Exception ex) : base(uri, message, ex)
        {
        }
    }

    public class PostRequestException : RequestException
    {
        public PostRequestException(string uri, string message) : base(uri, message)
        {
        }

        public PostRequestException(string uri, Exception ex) : base(uri, ex)
        {
        }

        public PostRequestException(string uri, string message, Exception ex) : base(uri, message, ex)
        {
        }
    }

    /// <summary>
    /// Besides the base arguments, every constructor stores the model that was being posted, so a
    /// handler can log or resend it; RequestData is null when null is passed.
    /// </summary>
    public class PostRequestException<TResquestModel> : PostRequestException
        where TResquestModel : class
    {
        public TResquestModel RequestData { get; private set; }

        public PostRequestException(TResquestModel data, string uri, string message) : base(uri, message)
        {
            RequestData = data;
        }

        public PostRequestException(TResquestModel data, string uri, Exception ex) : base(uri, ex)
        {
            RequestData = data;
        }

        public PostRequestException(TResquestModel data, string uri, string message, Exception ex) : base(uri, message, ex)
        {
            RequestData = data;
        }
    }

    public class PutRequestException : RequestException
    {
        public PutRequestException(string uri, string message) : base(uri, message)
        {
        }

        public PutRequestException(string uri, Exception ex) : base(uri, ex)
        {
        }

        public PutRequestException(string uri, string message, Exception ex) : base(uri, message, ex)
        {
        }
    }
    
    /// <summary>
    /// Same as the generic POST exception but for PUT: the model passed first is kept in
    /// RequestData, and the remaining arguments go unchanged to PutRequestException.
    /// </summary>
    public class PutRequestException<TResquestModel> : PutRequestException
        where TResquestModel : class
    {
        public TResquestModel RequestData { get; private set; }

        public PutRequestException(TResquestModel data, string uri, string message) : base(uri, message)
        {
            RequestData = data;
        }

        public PutRequestException(TResquestModel data, string uri, Exception ex) : base(uri, ex)
        {
            RequestData = data;
        }

        public PutRequestException(TResquestModel data, string uri, string message, Exception ex) : base(uri, message, ex)
        {
            RequestData = data;
        }
    }
}
