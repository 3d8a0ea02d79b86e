using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace WelvaDex.Data.Api.Auth
{
    /// <summary>
    /// Endpoints the auth server publishes in its OpenID discovery document.
    /// </summary>
    public class DiscoveryResult
    {
        /// <summary>
        /// Relative to the client's BaseAddress.
        /// </summary>
        private const string DISCOVERY_PATH = ".well-known/openid-configuration";

        public string TokenEndpoint { get; set; }
        public string RevokeTokenEndpoint { get; set; }
        public string UserInfosEndpoint { get; set; }

        /// <summary>
        /// Reads the discovery document with the given client. Returns null on any failure, so the
        /// caller can retry later.
        /// </summary>
        public static async Task<DiscoveryResult> Discover(HttpClient client)
        {
            try
            {
                using (var response = await client.GetAsync(DISCOVERY_PATH).ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode)
                        return null;

                    var document = JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                    var result = new DiscoveryResult
                    {
                        TokenEndpoint = document.Value<string>("token_endpoint"),
                        RevokeTokenEndpoint = document.Value<string>("revocation_endpoint"),
                        UserInfosEndpoint = document.Value<string>("userinfo_endpoint")
                    };
                    // Without a token endpoint no login is possible.
                    if (string.IsNullOrWhiteSpace(result.TokenEndpoint))
                        return null;
                    return result;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
