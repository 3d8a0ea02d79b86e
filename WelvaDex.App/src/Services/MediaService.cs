/*
 * Passes media requests by UId straight to the data service, for the full file, a thumbnail or a
 * filled thumbnail of a given size.
 */
using System;
using System.Threading.Tasks;
using WelvaDex.Data.Models;
using WelvaDex.Data.Source;

namespace WelvaDex.App.Services
{
    public class MediaService : ServiceBase<IMediaService>, WelvaDex.App.Services.Interfaces.IMediaService
    {
        public async Task<byte[]> GetFromUId(string UId)
        {
            // Nothing is caught here, so exceptions from the data service reach the caller.
            return await service.GetMediaFromUId(UId).ConfigureAwait(false);
        }

        public async Task<byte[]> GetFromUId(string UId, int width, int height)
        {
            return await service.GetMediaThumbnailFromUId(UId, width, height).ConfigureAwait(false);
        }

        public async Task<byte[]> GetFilledFromUId(string UId, int width, int height)
        {
            return await service.GetFilledMediaThumbnailFromUId(UId, width, height).ConfigureAwait(false);
        }

    }
}
