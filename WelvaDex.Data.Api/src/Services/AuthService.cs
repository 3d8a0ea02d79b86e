/*
 * Client for the authentication server at Settings.AuthServiceEndpoint. It handles account
 * creation, registration and mail-confirmation checks, avatar downloads, and OAuth token grant,
 * revocation and user-info calls. The plain REST calls build a fresh HttpClient through
 * CreateHttpClient and dispose it after each request. Their methods mostly turn failures into
 * false or null. The token methods first await EnsureDiscoveryResultInitialized, which fills a
 * static discovery document shared by every instance, then use its endpoints with IdentityModel
 * clients. Their errors surface as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using WelvaDex.Core;
using WelvaDex.Core.Exceptions.Auth;
using WelvaDex.Core.REST;
using WelvaDex.Core.Translate;
using WelvaDex.Core.Utils.Auth;
using WelvaDex.Core.Utils.Serialization;
using WelvaDex.Data.Api.Auth;
using WelvaDex.Data.Api.Requests.Auth;
using WelvaDex.Data.Models;
using WelvaDex.Data.Models.Auth;
using WelvaDex.Data.Source;
using IdentityModel.Client;
using ModernHttpClient;
using Newtonsoft.Json;
using static WelvaDex.Core.REST.RESTServiceBase;
using TokenResponse = WelvaDex.Data.Models.Auth.TokenResponse;

namespace WelvaDex.Data.Api.Services
{
    public class AuthService : IAuthService
    {
        // Current User Info Path
        private const string MAIL_CONFIRMED_PATH = "api/confirmed";
        private const string MAIL_SEND_BACK_PATH = "api/resend-confirmation";
        private const string USER_REGISTERED_PATH = "api/is-registered";
        private const string API_INFOS_PATH = "api/infos";
        private const string API_AVATAR_FROM_ID_PATH = "api/avatar-file/{0}/{1}";
        private const string API_AVATAR_FROM_AUTH_ID_PATH = "api/avatar/{0}";
        private const string API_CREATE_USER_PATH = "api/create";
        private const string API_POST_DYSFUNCTION = "api/post-dysfunction";
        private const string API_POST_DEVICE = "device/register";
        /// <summary>
        /// Discovery document cached for the whole process. It stays null until a discovery call
        /// returns a result; after that, EnsureDiscoveryResultInitialized never reloads it.
        /// </summary>
        private static volatile DiscoveryResult endpointsDiscovery;

        /// <summary>
        /// Each call returns a new client that the caller disposes. It asks for gzip/deflate
        /// decompression only when the native handler supports it, and accepts only JSON.
        /// </summary>
        private HttpClient CreateHttpClient()
        {
            var nativeHandler = new NativeMessageHandler();
if (nativeHandler.SupportsAutomaticDecompression)
{
     nativeHandler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
} 
var client = new HttpClient(nativeHandler)
{
      BaseAddress = new Uri(Settings.AuthServiceEndpoint)
};
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
           

            return client;
        }

        /// <summary>
        /// Returns true when the server reports success. It throws AccountCreationException
        /// carrying the first error code, or null if there are no errors, when the server refuses
        /// the account. Any other failure, including network or deserialization errors, yields
        /// false.
        /// </summary>
        public async Task<bool> RegisterAccount(string email, string firstName, string lastName, string password)
        {
            try
            {
                // Falls back to "fr-FR" when there is no localizer or it returns no culture.
                string requestCulture = LocalizeFactory.Get()?.GetPhoneCulture()?.ToString() ?? "fr-FR";

                using (var client = CreateHttpClient())
                {
                    var req = await client.PutAsync(API_CREATE_USER_PATH, 
                                                    GetFormUrlEncoded(new UserAccountCreationRequest(email, firstName, lastName, password, requestCulture)));

                    await HandleResponse(req);

                    var responseData = await req.Content.ReadAsStringAsync();

                    // Deserialization runs on a thread-pool thread via Task.Run rather than on the
                    // awaiting context.
                    var response = await Task.Run(() => JSONSerializer.UnserializeObject<UserCreationResponse>(responseData));

                    if (response.Success)
                        return true;
                    else
                        throw new Core.Exceptions.Auth.AccountCreationException(response.Errors.FirstOrDefault()?.Code);

                }
            }
            catch (Exception e)
            {
                // An exact type comparison, so only AccountCreationException itself escapes; a
                // subclass of it would be swallowed and give false.
                if (e.GetType() == typeof(Core.Exceptions.Auth.AccountCreationException))
                    throw;

                e.ToString();
                return false;
            }
        }

        /// <summary>
        /// Any exception, from the request, HandleResponse or parsing, is reported as an
        /// unregistered user rather than an error.
        /// </summary>
        public async Task<UserRegistrationStatus> IsUserRegisteredAsync(string username)
        {
            try
            {
                using (var client = CreateHttpClient())
                {
                    var req = await client.PutAsync(USER_REGISTERED_PATH, GetFormUrlEncoded(new EmailRequest(username)));

                    await HandleResponse(req);

                    var responseData = await req.Content.ReadAsStringAsync();

                    return JSONSerializer.UnserializeObject<UserRegistrationStatus>(responseData);
                }
            }
            catch
            {
                return new UserRegistrationStatus() { IsRegistered = false };
            }
        }

        /// <summary>
        /// Returns the raw avatar bytes, or null on any failure. A null contentType throws inside
        /// the try, so it also gives null.
        /// </summary>
        public async Task<byte[]> GetAvatarFromId(string id, string contentType)
        {
            try
            {
                using (var client = CreateHttpClient())
                {
                    // Slashes are escaped so the media type fits in one path segment: id "42" with
                    // "image/png" becomes "api/avatar-file/42/image%2Fpng".
                    var req = await client.GetAsync(string.Format(API_AVATAR_FROM_ID_PATH, id, contentType.Replace("/", "%2F")));

                    await HandleResponse(req);

                    var responseData = await req.Content.ReadAsByteArrayAsync();

                    return responseData;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same download-or-null behaviour as GetAvatarFromId, keyed by the authentication id
        /// alone.
        /// </summary>
        public async Task<byte[]> GetAvatarFromAuthId(string authId)
        {
            try
            {
                using (var client = CreateHttpClient())
                {
                    var req = await client.GetAsync(string.Format(API_AVATAR_FROM_AUTH_ID_PATH, authId));

                    await HandleResponse(req);

                    var responseData = await req.Content.ReadAsByteArrayAsync();

                    return responseData;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike its neighbours, this method has no catch, so request or parsing failures reach
        /// the caller. The bearer token is set only on this short-lived client.
        /// </summary>
        public async Task<string> GetBingSpeechAPI(string token)
        {
            using (var client = CreateHttpClient())
            {
                client.SetBearerToken(token);
                var req = await client.GetAsync(API_INFOS_PATH);

                await HandleResponse(req);

                var responseData = await req.Content.ReadAsStringAsync();

                var configuration = JSONSerializer.UnserializeObject<ConfigurationInfos>(responseData);
                return configuration.BingSpeechAPIToken;
            }
        }

        /// <summary>
        /// Thin alias kept alongside the Async variant; both return false on any failure.
        /// </summary>
        public async Task<bool> IsMailConfirmed(string email)
        {
            return await IsMailConfirmedAsync(email);
        }

        public async Task<bool> IsMailConfirmedAsync(string username)
        {
            try
            {
                using (var client = CreateHttpClient())
                {
                    var req = await client.PutAsync(MAIL_CONFIRMED_PATH, GetFormUrlEncoded(new EmailRequest(username)));

                    await HandleResponse(req);

                    var responseData = await req.Content.ReadAsStringAsync();

                    return JSONSerializer.UnserializeObject<bool>(responseData);
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Only the first successful call does network work. If Discover returns null, the field
        /// stays null and the exception is thrown, so the next call tries again.
        /// </summary>
        private async Task EnsureDiscoveryResultInitialized()
        {
            if (endpointsDiscovery != null)
                //On montre que la discovery result est déjà initialisé
                return;

            using (var client = CreateHttpClient())
            {
                endpointsDiscovery = await DiscoveryResult.Discover(client);
                if (endpointsDiscovery == null)
                    throw new Exception("Unable to get Endpoints Discovery");
            }
        }

        /// <summary>
        /// Converts an IdentityModel token result into the app's TokenResponse. A JSON error body
        /// with Code "UserAlreadyExistWithAnotherProvider" becomes
        /// UserAlreadyExistWithAnotherProviderException with the Provider value. Any other error
        /// becomes InvalidCredentialsException.
        /// </summary>
        private TokenResponse ManageAuthResult(IdentityModel.Client.TokenResponse tokenResponse)
        {
            if (tokenResponse.IsError)
            {
                if (tokenResponse.Json != null && tokenResponse.Json.ContainsKey("Code") && tokenResponse.Json.Value<string>("Code") == "UserAlreadyExistWithAnotherProvider")
                {
                    throw new UserAlreadyExistWithAnotherProviderException(tokenResponse.Json.Value<string>("Provider"));
                }
                throw new InvalidCredentialsException(tokenResponse.Error);
            }
            // Expiry is absolute local time: ExpiresIn of 3600 gives DateTime.Now plus one hour.
            return new TokenResponse(tokenResponse.AccessToken, DateTime.Now.AddSeconds(tokenResponse.ExpiresIn));
        }

        /// <summary>
        /// Resource-owner password grant requesting the "api openid profile" scopes. Bad
        /// credentials surface as exceptions from ManageAuthResult, not as a null result.
        /// </summary>
        public async Task<TokenResponse> TryAuthorizeAsync(string username, string password)
        {
            await EnsureDiscoveryResultInitialized();

            using (var tokenClient = new TokenClient(endpointsDiscovery.TokenEndpoint, "YOUR_CLIENT_ID", "YOUR_CLIENT_SECRET"))
            {
                IdentityModel.Client.TokenResponse tokenResponse = await tokenClient.RequestResourceOwnerPasswordAsync(username, password, "api openid profile").ConfigureAwait(false);
                return ManageAuthResult(tokenResponse);
            }
        }

        /// <summary>
        /// Exchanges a third-party provider token through the custom "external" grant. The provider
        /// enum name and the token go as extra form fields, and client credentials are posted in
        /// the body (AuthenticationStyle.PostValues).
        /// </summary>
        public async Task<TokenResponse> TryAuthorizeFromExternalProvider(string token, SignInProvider provider)
        {
            await EnsureDiscoveryResultInitialized();

            using (var tokenClient = new TokenClient(endpointsDiscovery.TokenEndpoint, "YOUR_CLIENT_ID", "YOUR_CLIENT_SECRET", null, AuthenticationStyle.PostValues))
            {
                IdentityModel.Client.TokenResponse tokenResponse = await tokenClient.RequestCustomGrantAsync("external", "api openid profile", new Dictionary<string, string> { { "provider", provider.ToString() }, { "external_token", token } })
                                                               .ConfigureAwait(false);
                return ManageAuthResult(tokenResponse);
            }
        }

        /// <summary>
        /// Needs the discovery document for the revocation endpoint; only exceptions from the call
        /// itself reach the caller.
        /// </summary>
        public async Task RevokeTokenAsync(string token)
        {
            await EnsureDiscoveryResultInitialized();

            var revokeTokenClient = new TokenRevocationClient(endpointsDiscovery.RevokeTokenEndpoint, "YOUR_CLIENT_ID", "YOUR_CLIENT_SECRET");
            await revokeTokenClient.RevokeAccessTokenAsync(token)
                                   .ConfigureAwait(false);
        }

        /// <summary>
        /// Throws AuthUserInfosException on an error response; otherwise the raw JSON body is
        /// deserialized straight into KeeperUser.
        /// </summary>
        public async Task<KeeperUser> GetUserInfosAsync(string token)
        {
            await EnsureDiscoveryResultInitialized();

            UserInfoClient userInfoClient = new UserInfoClient(endpointsDiscovery.UserInfosEndpoint);
            UserInfoResponse userInfoResponse = await userInfoClient.GetAsync(token)
                                                                    .ConfigureAwait(false);
            if (userInfoResponse.IsError)
                throw new AuthUserInfosException(userInfoResponse.Error);

            return JSONSerializer.UnserializeObject<KeeperUser>(userInfoResponse.Raw);
        }

        /// <summary>
        /// Asks the server to resend the confirmation mail. Any failure is swallowed and reported
        /// as false.
        /// </summary>
        public async Task<bool> SendBackEmailConfirmationAsync(string email)
        {
            try
            {
                using (var client = CreateHttpClient())
                {
                    var req = await client.PutAsync(MAIL_SEND_BACK_PATH, GetFormUrlEncoded(new EmailRequest(email)));

                    await HandleResponse(req);

                    var responseData = await req.Content.ReadAsStringAsync();

                    return JSONSerializer.UnserializeObject<bool>(responseData);
                }
            }
            catch
            { }
            return false;
        }

    }
}
