// Stand-in for package IdentityModel (3.x client API): puts the client credentials on a token endpoint request.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace IdentityModel.Client
{
    internal static class ClientCredentials
    {
        /// <summary>
        /// A form POST to address carrying the parameters (null values left out) and the
        /// credentials in the place the style says.
        /// </summary>
        internal static HttpRequestMessage CreateFormPost(string address, string clientId, string clientSecret, AuthenticationStyle style, IDictionary<string, string> parameters)
        {
            var form = new Dictionary<string, string>();
            foreach (var parameter in parameters)
            {
                if (parameter.Value != null)
                    form[parameter.Key] = parameter.Value;
            }

            var request = new HttpRequestMessage(HttpMethod.Post, address);
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            if (style == AuthenticationStyle.PostValues)
            {
                form["client_id"] = clientId;
                if (!string.IsNullOrEmpty(clientSecret))
                    form["client_secret"] = clientSecret;
            }
            else if (!string.IsNullOrEmpty(clientId))
            {
                // RFC 6749 2.3.1: both parts form-encoded, joined by ':', then base64.
                var credentials = Uri.EscapeDataString(clientId) + ":" + Uri.EscapeDataString(clientSecret ?? string.Empty);
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials)));
            }

            request.Content = new FormUrlEncodedContent(form);
            return request;
        }
    }
}
