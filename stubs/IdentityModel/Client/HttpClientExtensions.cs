// Stand-in for package IdentityModel (3.x client API): puts a bearer token on an HttpClient.
using System.Net.Http;
using System.Net.Http.Headers;

namespace IdentityModel.Client
{
    public static class HttpClientExtensions
    {
        public static void SetBearerToken(this HttpClient client, string token)
        {
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }
    }
}
