/*
 * Downloads media bytes by uId, either the full file or a thumbnail sized by width and height,
 * with "fill" selecting a separate thumbnail route. The service is built with
 * "application/octet-stream".
 */
using System;
using System.Threading.Tasks;
using WelvaDex.Core.REST;
using WelvaDex.Data.Source;
using Newtonsoft.Json;

namespace WelvaDex.Data.Api.Services
{
    public class MediaService : ServiceBase, IMediaService
    {
        public MediaService() : base("application/octet-stream")
        {
        }

        public async Task<byte[]> GetMediaFromUId(string uId)
        {
            return await GetByteArrayAsync($"media/{uId}").ConfigureAwait(false);
        }

        public async Task<byte[]> GetMediaThumbnailFromUId(string uId, int width, int height)
        {
            // Width precedes height in the route, e.g. 100, 50 and "x" give
            // "media/thumbnail/100/50/x".
            return await GetByteArrayAsync($"media/thumbnail/{width}/{height}/{uId}").ConfigureAwait(false);
        }

        public async Task<byte[]> GetFilledMediaThumbnailFromUId(string uId, int width, int height)
        {
            return await GetByteArrayAsync($"media/thumbnail/fill/{width}/{height}/{uId}").ConfigureAwait(false);
        }
    }
}
