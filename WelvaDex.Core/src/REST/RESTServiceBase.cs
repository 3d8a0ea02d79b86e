using WelvaDex.Core.REST.Exceptions;
using ModernHttpClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading.Tasks;

namespace WelvaDex.Core.REST
{
    /// <summary>
    /// REST kommunikációhoz szükséges bázis osztály.
    /// </summary>
    public class RESTServiceBase
    {
        #region Private Properties

        /// <summary>
        /// Kommunikációhoz szükséges alap http kliens beállítások.
        /// </summary>
        private readonly JsonSerializerSettings serializerSettings;

        /// <summary>
        /// Adat csere REST formátuma.
        /// </summary>
        private String clientMediaType;

        /// <summary>
        /// REST szolgáltatás gyökér URL-je.
        /// </summary>
        private String clientBaseUrl;

        /// <summary>
        /// Autentikáció valos jele a bejelentkezéshez.
        /// </summary>
        private String authToken => Session.Current.AuthorizationToken;

        #endregion Private Properties

        // ---------------------------------------------------------------------

        #region Public Const Properties

        /// <summary>
        /// Adat küldés módja (azonosítója). Ez JSON típus.
        /// </summary>
        public const String MEDIA_TYPE_JSON = "application/json";

        /// <summary>
        /// Adat küldés módja (azonosítója). Ez bináris típus.
        /// </summary>
        public const String MEDIA_TYPE_STREAM = "application/octet-stream";

        #endregion Public Const Properties

        // ---------------------------------------------------------------------

        #region Contructive

        /// <summary>
        /// Base url és csere formájának megadása.
        /// </summary>
        /// <param name="baseURL">REST szolgálattó végpontja.</param>
        protected RESTServiceBase(String baseURL, String mediaType = MEDIA_TYPE_JSON)
        {
            clientBaseUrl = baseURL;
            clientMediaType = mediaType;

            // Camel-case names, string enums and omitted nulls are used when reading responses.
            serializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                DateTimeZoneHandling = DateTimeZoneHandling.Local,
                NullValueHandling = NullValueHandling.Ignore
            };

            serializerSettings.Converters.Add(new StringEnumConverter());
        }

        #endregion Contructive

        // ---------------------------------------------------------------------

        #region Protected HTTP Helper Methods 

        /// <summary>
        /// Kliens objektim régzítése való első satuszú beállítása.
        /// </summary>
        /// <returns>Kliens objektum.</returns>
        protected HttpClient CreateHttpClient()
        {
            // Uses the native platform handler; decompression is enabled only where it is
            // supported.
            var handler = new NativeMessageHandler();
            if (handler.SupportsAutomaticDecompression)
            {
                handler.AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip;
            }

            // A new client is created for each call and disposes its handler. Response buffering
            // is capped at 512,000 bytes.
            HttpClient client = new HttpClient(handler, true)
            {
                BaseAddress = new Uri(clientBaseUrl),
                MaxResponseContentBufferSize = 512 * 1000
            };

            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(clientMediaType));

            // The Bearer header is added only when the session holds a non-blank token.
            if (!string.IsNullOrWhiteSpace(authToken))
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", authToken);
            }

            return client;
        }

        /// <summary>
        /// Küldendő adattömb határoló megvalósítása.
        /// </summary>
        /// <param name="boundaryName">Határoló karakterlánc azonosító.</param>
        /// <returns>Határoló karakterlánc.</returns>
        protected string GetBoundary(string boundaryName = "AppMobile")
        {
            // Example: "AppMobile--" followed by 32 hex digits.
            return string.Format("{0}--{1}", boundaryName, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Válasz ellenörzése a HTTP tartományra.
        /// </summary>
        /// <param name="response">HTTP válasz.</param>
        public static async Task HandleResponse(HttpResponseMessage response)
        {
            // The error body becomes the exception message. 401 and 403 throw a plain Exception so
            // callers can tell them apart from other failures, which throw HttpRequestException.
            if (!response.IsSuccessStatusCode)
            {
                String text = await response.Content.ReadAsStringAsync();

                if (response.StatusCode == System.Net.HttpStatusCode.Forbidden
                    ||
                    response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    throw new Exception(text);
                }

                throw new HttpRequestException(text);
            }
        }

        #endregion Protected HTTP Helper Methods 

        // ---------------------------------------------------------------------

        #region Protected Static HTTP Serialization Methods 

        /// <summary>
        /// Érték objektum átalakítása REST paraméterré. Kérés átalakítása.
        /// </summary>
        /// <typeparam name="TRequest">Kérés objektum típusa.</typeparam>
        /// <param name="request">Kérés objektiem.</param>
        /// <returns>REST paraméter listává alakított tartalom.</returns>
        public static FormUrlEncodedContent GetFormUrlEncoded<TRequest>(TRequest request)
        {
            return new FormUrlEncodedContent(GetRequest<TRequest>(request));
        }

        /// <summary>
        /// Érték objektum átalakítása REST paraméterré. Kérés átalakítása.
        /// </summary>
        /// <typeparam name="TRequest">Kérés objektum típusa.</typeparam>
        /// <param name="request">Kérés objektiem.</param>
        /// <returns>REST paraméter listává alakított tartalom.</returns>
        public static Dictionary<string, string> GetRequest<TRequest>(TRequest request)
        {
            Dictionary<string, string> pars = new Dictionary<string, string>();

            // Only properties declared on the runtime type are included; inherited properties are
            // skipped.
            PropertyInfo[] properties = request.GetType().GetTypeInfo().DeclaredProperties.ToArray();
            foreach (PropertyInfo p in properties)
            {
                // Array items become keys of the form "name[0]", "name[1]", and so on. A null
                // array adds no keys, and a null item throws.
                if (p.PropertyType.IsArray)
                {
                    IList list = p.GetValue(request) as IList;
                    for (int index = 0; index < (list?.Count ?? 0); index++)
                    {
                        pars.Add($"{p.Name.ToLower()}[{index}]", list[index].ToString());
                    }
                }
                else if (p.GetCustomAttribute<Newtonsoft.Json.JsonIgnoreAttribute>()?.GetType() == null)
                {
                    // A null value stays null in the form.
                    string v = p.GetValue(request)?.ToString();
                    if(p.GetCustomAttribute<MustURLEncodeValueAttribute>()?.GetType() != null)
                    {
                        // EscapeUriString throws on null.
                        v = Uri.EscapeUriString(v);
                    }
                    // Names are lower-cased, so two properties that differ only in case collide,
                    // and Add throws.
                    pars.Add(p.Name.ToLower(), v);
                }
            }

            return pars;
        }

        #endregion Protected Static HTTP Serialization Methods 

        // ---------------------------------------------------------------------

        #region Protected HTTP Sender Methods 

        /// <summary>
        /// Adott adat tartalom küldése HTTP protokolon.
        /// </summary>
        /// <typeparam name="TResponse">Küldés után vissza kapott adat típusa.</typeparam>
        /// <param name="content">Küldött adat.</param>
        /// <param name="method">Küldés módja.</param>
        /// <param name="path">Végpont útvonala.</param>
        /// <returns>Vissza kapott adat.</returns>
        protected async Task<DataResponseBase<TResponse>> SendContentAsync<TResponse>(HttpContent content, HttpMethod method, String path)
            where TResponse : class
        {
            // Content is attached to the request and disposed together with it.
            using (HttpClient httpClient = CreateHttpClient())
            {
                using (HttpRequestMessage message = new HttpRequestMessage(method, path))
                {
                    message.Content = content;

                    // Only the headers are awaited before returning, so the body is streamed
                    // afterwards by the reader.
                    using (HttpResponseMessage response = await httpClient.SendAsync(message, HttpCompletionOption.ResponseHeadersRead))
                    {
                        await HandleResponse(response);

                        return await ReadJSONResponseAsync<DataResponseBase<TResponse>>(response.Content);
                    }
                }
            }
        }

        /// <summary>
        /// Végpontra küldés a DELETE paranccsal.
        /// </summary>
        /// <param name="path">Végpont URL útvonala.</param>
        /// <returns>HTTP válasz.</returns>
        protected async Task<ResponseBase> DeleteAsync(string path)
        {
            using (HttpClient httpClient = CreateHttpClient())
            {
                using (HttpResponseMessage response = await httpClient.DeleteAsync(path))
                {
                    await HandleResponse(response);

                    return await ReadResponseAsync(response.Content);
                }
            }
        }

        /// <summary>
        /// Végpontra küldés a DELETE paranccsal.
        /// </summary>
        /// <typeparam name="TResponse">Visszaadott típus.</typeparam>
        /// <param name="path">Végpont URL útvonala.</param>
        /// <returns>HTTP válasz.</returns>
        protected async Task<DataResponseBase<TResponse>> DeleteAsync<TResponse>(string path) 
            where TResponse : ResponseBase
        {
            using (HttpClient httpClient = CreateHttpClient())
            {
                using (HttpResponseMessage response = await httpClient.DeleteAsync(path))
                {
                    await HandleResponse(response);

                    return await ReadJSONResponseAsync<DataResponseBase<TResponse>>(response.Content);
                }
            }
        }

        /// <summary>
        /// Végpontra küldés a GET paranccsal.
        /// </summary>
        /// <param name="url">Végpont URL útvonala.</param>
        /// <returns>HTTP válasz.</returns>
        protected async Task<Boolean> GetBooleanAsync(string url)
        {
            using (HttpClient httpClient = CreateHttpClient())
            {
                using (HttpResponseMessage response = await httpClient.GetAsync(url))
                {
                    await HandleResponse(response);

                    // Reads a bare JSON value, not one wrapped in the response envelope.
                    return await ReadSimpleResponse<Boolean>(response.Content);
                }
            }
        }

        /// <summary>
        /// Végpontra küldés a GET paranccsal.
        /// </summary>
        /// <param name="url">Végpont URL útvonala.</param>
        /// <returns>HTTP válasz.</returns>
        protected async Task<Byte[]> GetByteArrayAsync(string url)
        {
            using (HttpClient httpClient = CreateHttpClient())
            {
                using (HttpResponseMessage response = await httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                {
                    await HandleResponse(response);

                    using (Stream stream = await response.Content.ReadAsStreamAsync())
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            await stream.CopyToAsync(ms);
                            return ms.ToArray();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Végpontra küldés a GET paranccsal.
        /// </summary>
        /// <typeparam name="TResponse">Visszaadott típus.</typeparam>
        /// <param name="path">Végpont URL útvonala.</param>
        /// <returns>HTTP válasz.</returns>
        protected async Task<TResponse> GetWithCallbackAsync<TResponse>(string path, Func<string, Task<TResponse>> responseInterpretor)
        {
            using (HttpClient httpClient = CreateHttpClient())
            {
                using (HttpResponseMessage response = await httpClient.GetAsync(path))
                {
                    await HandleResponse(response);

                    string text = await response.Content.ReadAsStringAsync();

                    // The raw body text is handed to the caller's interpreter unchanged.
                    return await responseInterpretor(text);
                }
            }
        }

        /// <summary>
        /// Végpontra küldés a GET paranccsal.
        /// </summary>
        /// <typeparam name="TResponse">Visszaadott típus.</typeparam>
        /// <param name="path">Végpont URL útvonala.</param>
        /// <returns>HTTP válasz.</returns>
        protected async Task<DataResponseBase<TResponse>> GetAsync<TResponse>(string path) 
            where TResponse : class
        {
            using (HttpClient httpClient = CreateHttpClient())
            {
                using (HttpResponseMessage response = await httpClient.GetAsync(path))
                {
                    await HandleResponse(response);

                    return await ReadResponseAsync<TResponse>(response.Content);
                }
            }
        }

        /// <summary>
        /// Végpontra küldés a PUT paranccsal.
        /// </summary>
        /// <param name="path">Végpont URL útvonala.</param>
        /// <returns>HTTP válasz.</returns>
        protected async Task<ResponseBase> PutAsync(string path)
        {
            using (HttpClient client = CreateHttpClient())
            {
                using (HttpResponseMessage response =
                    await client.PutAsync(path, null))
                {
                    await HandleResponse(response);

                    return await ReadResponseAsync(response.Content);
                }
            }
        }

        /// <summary>
        /// Végpontra küldés a PUT paranccsal.
        /// </summary>
        /// <typeparam name="TResponse">Visszaadott típus.</typeparam>
        /// <param name="path">Végpont URL útvonala.</param>
        /// <returns>HTTP válasz.</returns>
        protected async Task<DataResponseBase<TResponse>> PutAsync<TResponse>(string path)
            where TResponse : class
        {
            using (var client = CreateHttpClient())
            {
                using (var response =
                    await client.PutAsync(path, null))
                {
                    await HandleResponse(response);

                    return await ReadResponseAsync<TResponse>(response.Content);
                }
            }
        }

        /// <summary>
        /// Végpontra küldés a PUT paranccsal.
        /// </summary>
        /// <typeparam name="TRequest">Küldött típus.</typeparam>
        /// <param name="path">Végpont URL útvonala.</param>
        /// <returns>HTTP válasz.</returns>
        protected async Task<ResponseBase> PutAsync<TRequest>(string path, TRequest request) 
            where TRequest : class
        {
            using (var client = CreateHttpClient())
            {
                using (var response = await client.PutAsync(path, GetFormUrlEncoded(request)))
                {
                    await HandleResponse(response);

                    return await ReadResponseAsync(response.Content);
                }
            }
        }

        /// <summary>
        /// Végpontra küldés a PUT paranccsal.
        /// </summary>
        /// <typeparam name="TResponse">Visszaadott típus.</typeparam>
        /// <param name="path">Végpont URL útvonala.</param>
        /// <returns>HTTP válasz.</returns>
        protected async Task<DataResponseBase<TResponse>> PutAsync<TRequest, TResponse>(string path, TRequest request) 
            where TResponse : class
        {
            using (var client = CreateHttpClient())
            {
                using (var response = await client.PutAsync(path, GetFormUrlEncoded(request)))
                {
                    await HandleResponse(response);

                    return await ReadResponseAsync<TResponse>(response.Content);
                }
            }
        }

        /// <summary>
        /// Végpontra küldés a POST paranccsal.
        /// </summary>
        /// <typeparam name="TResponse">Válasz típus.</typeparam>
        /// <param name="path">Végpont URL útvonala.</param>
        /// <returns>HTTP válasz.</returns>
        protected async Task<DataResponseBase<TResponse>> PostAsync<TResponse>(string path)
            where TResponse : class
        {
            using (HttpClient client = CreateHttpClient())
            {
                using (HttpResponseMessage response = await client.PostAsync(path, null))
                {
                    await HandleResponse(response);

                    return await ReadResponseAsync<TResponse>(response.Content);
                }
            }
        }

        /// <summary>
        /// Végpontra küldés a POST paranccsal.
        /// </summary>
        /// <typeparam name="TRequest">Küldött típus.</typeparam>
        /// <param name="path">Végpont URL útvonala.</param>
        /// <param name="request">Küldött adat.</param>
        /// <returns>HTTP válasz.</returns>
        protected async Task<ResponseBase> PostAsync<TRequest>(string path, TRequest request)
        {
            using (var client = CreateHttpClient())
            {
                using (var response = await client.PostAsync(path, GetFormUrlEncoded(request)))
                {
                    await HandleResponse(response);

                    return await ReadResponseAsync(response.Content);
                }
            }
        }

        /// <summary>
        /// Végpontra küldés a POST paranccsal.
        /// </summary>
        /// <typeparam name="TResponse">Válasz típus.</typeparam>
        /// <typeparam name="TRequest">Küldött típus.</typeparam>
        /// <param name="path">Végpont URL útvonala.</param>
        /// <param name="request">Küldött adat.</param>
        /// <returns>HTTP válasz.</returns>
        protected async Task<DataResponseBase<TResponse>> PostAsync<TRequest, TResponse>(string path, TRequest request)
            where TResponse : class
        {
            using (HttpClient client = CreateHttpClient())
            {
                using (HttpResponseMessage response = await client.PostAsync(path, GetFormUrlEncoded(request)))
                {
                    await HandleResponse(response);

                    return await ReadResponseAsync<TResponse>(response.Content);
                }
            }
        }

        #endregion Protected HTTP Sender Methods 

        // ---------------------------------------------------------------------

        #region Protected Serialize Methods 

        private async Task<TResponse> ReadSimpleResponse<TResponse>(HttpContent requestContent)
        {
            string text = null;
            try
            {
                // JSON errors are wrapped with the raw text for diagnosis; any other failure is
                // wrapped in BaseException.
                using (Stream stream = await requestContent.ReadAsStreamAsync())
                {
                    using (StreamReader sr = new StreamReader(stream))
                    {
                        text = sr.ReadToEnd();
                        return JsonConvert.DeserializeObject<TResponse>(text, serializerSettings);
                    }
                }
            }
            catch (JsonException ex)
            {
                throw new ReadResponseException(text, ex);
            }
            catch (Exception ex)
            {
                throw new WelvaDex.Core.REST.Exceptions.BaseException(ex);
            }
        }

        /// <summary>
        /// Válasz tartalom dekódolása.
        /// </summary>
        /// <typeparam name="TResponse">Visszaadott tartalom típúsa.</typeparam>
        /// <param name="requestContent">Eredeti HTTP válaszból.</param>
        /// <returns>Dekódolt objektum.</returns>
        protected virtual async Task<DataResponseBase<TResponse>> ReadResponseAsync<TResponse>(HttpContent requestContent) 
            where TResponse : class
        {
            return await ReadJSONResponseAsync<DataResponseBase<TResponse>>(requestContent);
        }

        /// <summary>
        /// Válasz tartalom dekódolása.
        /// </summary>
        /// <param name="requestContent">Eredeti HTTP válaszból.</param>
        /// <returns>Dekódolt objektum.</returns>
        protected virtual async Task<ResponseBase> ReadResponseAsync(HttpContent requestContent)
        {
            return await ReadJSONResponseAsync<ResponseBase>(requestContent);
        }

        /// <summary>
        /// Válasz tartalom dekódolása.
        /// </summary>
        /// <typeparam name="TObject">Dekódolt tartalom.</typeparam>
        /// <param name="requestContent">Eredeti HTTP válaszból</param>
        /// <returns>Dekódolt objektum.</returns>
        protected virtual async Task<TObject> ReadJSONResponseAsync<TObject>(HttpContent requestContent) 
            where TObject : ResponseBase
        {
            string text = null;
            try
            {
                using (Stream stream = await requestContent.ReadAsStreamAsync())
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        // The text is kept outside the try so that a JSON failure can report what
                        // was received.
                        text = await reader.ReadToEndAsync();
                        return JsonConvert.DeserializeObject<TObject>(text, serializerSettings);
                    }
                }
            }
            catch (JsonException ex)
            {
                throw new ReadResponseException(text, ex);
            }
            catch (Exception ex)
            {
                throw new WelvaDex.Core.REST.Exceptions.BaseException(ex);
            }
        }

        #endregion Protected Serialize Methods 
    }
}
