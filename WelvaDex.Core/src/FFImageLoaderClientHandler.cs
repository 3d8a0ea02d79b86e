/*
 * Native HTTP handler for the image loader that adds a bearer Authorization header, taken from the
 * current session, to every request before it is sent.
 */
using System;
using ModernHttpClient;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace WelvaDex.Core
{
    public class FFImageLoaderClientHandler : NativeMessageHandler
    {
        protected async override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Reading AuthorizationToken may start a background renewal, but the header carries
            // the token value held when the getter returns.
            request.Headers.Add("Authorization", "Bearer " + Session.Current.AuthorizationToken);
            return await base.SendAsync(request, cancellationToken);
        }
    }
}
