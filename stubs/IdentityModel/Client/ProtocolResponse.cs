// Stand-in for package IdentityModel (3.x client API): an answer of the OAuth2 / OpenID server.
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IdentityModel.Client
{
    /// <summary>
    /// An error is the "error" field of the JSON body, else the HTTP status of a failed call, else
    /// the message of the exception that stopped the call.
    /// </summary>
    public class ProtocolResponse
    {
        /// <summary>
        /// The body as received; null when the call did not get an answer.
        /// </summary>
        public string Raw { get; private set; }

        /// <summary>
        /// The body read as a JSON object; empty when it is not one.
        /// </summary>
        public JObject Json { get; private set; } = new JObject();

        public bool IsError => Error != null;

        public string Error { get; private set; }

        public HttpStatusCode HttpStatusCode { get; private set; }

        public Exception Exception { get; private set; }

        internal static async Task<T> FromHttpResponseAsync<T>(HttpResponseMessage response) where T : ProtocolResponse, new()
        {
            var result = new T
            {
                HttpStatusCode = response.StatusCode,
                Raw = await response.Content.ReadAsStringAsync().ConfigureAwait(false)
            };

            try
            {
                if (result.Raw.TrimStart().StartsWith("{", StringComparison.Ordinal))
                    result.Json = JObject.Parse(result.Raw);
            }
            catch (JsonReaderException)
            {
            }

            var error = result.Json["error"];
            if (error != null && error.Type != JTokenType.Null)
                result.Error = error.ToString();
            else if (!response.IsSuccessStatusCode)
                result.Error = string.IsNullOrEmpty(response.ReasonPhrase) ? ((int)response.StatusCode).ToString() : response.ReasonPhrase;

            return result;
        }

        internal static T FromException<T>(Exception exception) where T : ProtocolResponse, new()
            => new T { Exception = exception, Error = exception.Message };

        internal static async Task<T> SendAsync<T>(HttpClient client, HttpRequestMessage request, System.Threading.CancellationToken cancellationToken) where T : ProtocolResponse, new()
        {
            try
            {
                using (var response = await client.SendAsync(request, cancellationToken).ConfigureAwait(false))
                {
                    return await FromHttpResponseAsync<T>(response).ConfigureAwait(false);
                }
            }
            catch (Exception ex) when (!(ex is OperationCanceledException) || !cancellationToken.IsCancellationRequested)
            {
                return FromException<T>(ex);
            }
        }
    }
}
