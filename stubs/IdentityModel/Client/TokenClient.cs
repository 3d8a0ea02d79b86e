// Stand-in for package IdentityModel (3.x client API): requests tokens from an OAuth2 token endpoint.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace IdentityModel.Client
{
    public class TokenClient : IDisposable
    {
        private readonly HttpClient client;
        private readonly string clientId;
        private readonly string clientSecret;
        private readonly AuthenticationStyle authenticationStyle;

        public TokenClient(string address, string clientId, string clientSecret, HttpMessageHandler innerHttpMessageHandler = null, AuthenticationStyle style = AuthenticationStyle.BasicAuthentication)
        {
            Address = address ?? throw new ArgumentNullException(nameof(address));
            this.clientId = clientId;
            this.clientSecret = clientSecret;
            authenticationStyle = style;
            client = new HttpClient(innerHttpMessageHandler ?? new HttpClientHandler());
        }

        public string Address { get; }

        /// <summary>
        /// Resource owner password grant: grant_type=password with username, password and scope.
        /// </summary>
        public Task<TokenResponse> RequestResourceOwnerPasswordAsync(string userName, string password, string scope = null, IDictionary<string, string> extra = null, CancellationToken cancellationToken = default(CancellationToken))
            => RequestAsync(new Dictionary<string, string>
            {
                ["grant_type"] = "password",
                ["username"] = userName,
                ["password"] = password,
                ["scope"] = scope
            }, extra, cancellationToken);

        /// <summary>
        /// Extension grant: grant_type=grantType with scope and the extra parameters.
        /// </summary>
        public Task<TokenResponse> RequestCustomGrantAsync(string grantType, string scope = null, IDictionary<string, string> extra = null, CancellationToken cancellationToken = default(CancellationToken))
            => RequestAsync(new Dictionary<string, string>
            {
                ["grant_type"] = grantType,
                ["scope"] = scope
            }, extra, cancellationToken);

        public void Dispose()
        {
            client.Dispose();
        }

        private Task<TokenResponse> RequestAsync(Dictionary<string, string> form, IDictionary<string, string> extra, CancellationToken cancellationToken)
        {
            if (extra != null)
            {
                foreach (var parameter in extra)
                {
                    // The grant's own parameters win over extra ones of the same name.
                    if (!form.ContainsKey(parameter.Key))
                        form[parameter.Key] = parameter.Value;
                }
            }

            var request = ClientCredentials.CreateFormPost(Address, clientId, clientSecret, authenticationStyle, form);
            return ProtocolResponse.SendAsync<TokenResponse>(client, request, cancellationToken);
        }
    }
}
