// Stand-in for package IdentityModel (3.x client API): an answer of the token endpoint.
namespace IdentityModel.Client
{
    public class TokenResponse : ProtocolResponse
    {
        public string AccessToken => Json.Value<string>("access_token");

        /// <summary>
        /// Lifetime of the access token in seconds; 0 when the server did not tell.
        /// </summary>
        public int ExpiresIn => Json.Value<int?>("expires_in") ?? 0;
    }
}
