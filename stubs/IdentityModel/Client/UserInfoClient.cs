// Stand-in for package IdentityModel (3.x client API): reads the OpenID Connect userinfo endpoint.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace IdentityModel.Client
{
    public class UserInfoClient : IDisposable
    {
        private readonly HttpClient client;

        public UserInfoClient(string endpoint, HttpMessageHandler innerHttpMessageHandler = null)
        {
            Endpoint = endpoint ?? throw new ArgumentNullException(nameof(endpoint));
            client = new HttpClient(innerHttpMessageHandler ?? new HttpClientHandler());
        }

        public string Endpoint { get; }

        /// <summary>
        /// GET on the endpoint with the access token as Bearer; the claims come back in Raw and Json.
        /// </summary>
        public Task<UserInfoResponse> GetAsync(string token, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new HttpRequestMessage(HttpMethod.Get, Endpoint);
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return ProtocolResponse.SendAsync<UserInfoResponse>(client, request, cancellationToken);
        }

        public void Dispose()
        {
            client.Dispose();
        }
    }

    public class UserInfoResponse : ProtocolResponse
    {
    }
}
