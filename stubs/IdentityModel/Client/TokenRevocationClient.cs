// Stand-in for package IdentityModel (3.x client API): revokes tokens at an OAuth2 revocation endpoint (RFC 7009).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace IdentityModel.Client
{
    public class TokenRevocationClient : IDisposable
    {
        private readonly HttpClient client;
        private readonly string clientId;
        private readonly string clientSecret;
        private readonly AuthenticationStyle authenticationStyle;

        public TokenRevocationClient(string endpoint, string clientId = "", string clientSecret = "", HttpMessageHandler innerHttpMessageHandler = null, AuthenticationStyle style = AuthenticationStyle.BasicAuthentication)
        {
            Endpoint = endpoint ?? throw new ArgumentNullException(nameof(endpoint));
            this.clientId = clientId;
            this.clientSecret = clientSecret;
            authenticationStyle = style;
            client = new HttpClient(innerHttpMessageHandler ?? new HttpClientHandler());
        }

        public string Endpoint { get; }

        public Task<TokenRevocationResponse> RevokeAccessTokenAsync(string token, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = ClientCredentials.CreateFormPost(Endpoint, clientId, clientSecret, authenticationStyle, new Dictionary<string, string>
            {
                ["token"] = token,
                ["token_type_hint"] = "access_token"
            });
            return ProtocolResponse.SendAsync<TokenRevocationResponse>(client, request, cancellationToken);
        }

        public void Dispose()
        {
            client.Dispose();
        }
    }

    public class TokenRevocationResponse : ProtocolResponse
    {
    }
}
