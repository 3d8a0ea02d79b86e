/*
 * Fetches a user's Gravatar thumbnail as bytes from an email address. The email is trimmed,
 * lowercased and MD5-hashed, the profile JSON for that hash is fetched, and the thumbnail URL it
 * names is downloaded. A missing step or a thrown error yields null instead of an image. A fresh
 * HTTP client is built on every lookup from the static BaseAddress, so a changed address applies
 * from the next lookup on.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using WelvaDex.Core.Utils.Cryptography;
using WelvaDex.Core.Utils.Serialization;
namespace WelvaDex.Core.Utils.Gravatar
{
	public class GravatarService : IDisposable
	{
		const string GRAVATAR_BASE_ADDRESS = "http://en.gravatar.com";
		const string GRAVATAR_JSON_URL = "{0}.json";

		/// <summary>
		/// Where the profiles are looked up; the host may point it elsewhere.
		/// </summary>
		public static string BaseAddress { get; set; } = GRAVATAR_BASE_ADDRESS;

		const string THUMBNAIL_TYPE = "thumbnail";

		const string USER_AGENT_HEADER_KEY = "User-Agent";
		const string USER_AGENT_CHROME = "Mozilla/5.0 (Windows NT 6.1) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/41.0.2228.0 Safari/537.36";

		HttpClient client;

		void InitClient()
		{
            var handler = new HttpClientHandler
            {
                AutomaticDecompression = DecompressionMethods.GZip
            };

            // Passing true makes disposing the client also dispose the handler.
            client = new HttpClient(handler, true) { BaseAddress = new Uri(BaseAddress) };

			// The default user agent is cleared and replaced with a desktop browser string sent on
			// every request.
			client.DefaultRequestHeaders.UserAgent.Clear();
			client.DefaultRequestHeaders.Add(USER_AGENT_HEADER_KEY, USER_AGENT_CHROME);
		}

		public async Task<byte[]> AvatarFromEmail(string email)
		{
			var md5Email = MD5Core.GetHashString(email.Trim().ToLower()).ToLower();

			return await RemoteAvatarFromEmail(md5Email);
		}
        
		async Task<byte[]> RemoteAvatarFromEmail(string md5Email)
		{
			InitClient();

            try
            {
                // The relative path is the hash plus ".json", resolved against BaseAddress.
                var response = await client.GetAsync(string.Format (GRAVATAR_JSON_URL, md5Email)).ConfigureAwait (false);

				var result = await response.Content.ReadAsStringAsync();
                // A not-found reply arrives as a bare JSON string literal rather than a profile
                // object, so it is caught before deserializing.
                if (result == "\"User not found\"")
                    return null;
                
                var gravatarProfile = JSONSerializer.UnserializeObject<GravatarProfile>(result);
                var gravatar = gravatarProfile?.entry?.FirstOrDefault();
                if (gravatar == null)
                    return null;
                
                // thumbnailUrl wins; otherwise the first photo whose type is "thumbnail", in any
                // letter case, is used. A null photos list throws here and ends in the catch.
                var url = gravatar.thumbnailUrl ?? gravatar.photos.FirstOrDefault(a => a.type.ToLower() == THUMBNAIL_TYPE)?.value;
                if (string.IsNullOrWhiteSpace(url))
                    return null;
                
                // An absolute URL from the profile is used as given rather than joined to
                // BaseAddress. An empty body is treated like no avatar.
                var image = await client.GetByteArrayAsync(url).ConfigureAwait (false);
                if (image == null || image.Length == 0)
                    return null;

                return image;
            }
            catch
            {
                // Network, HTTP and JSON failures all become null, so callers cannot tell a
                // missing avatar from an error.
                return null;
            }
		}

		public void Dispose()
		{
			if (client != null)
				client.Dispose();
		}
	}
}
