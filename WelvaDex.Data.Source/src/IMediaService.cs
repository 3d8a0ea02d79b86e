/*
 * Fetches media bytes by uId, whole or as a width-by-height thumbnail, plain or filled.
 */
using System.Threading.Tasks;

namespace WelvaDex.Data.Source
{
    public interface IMediaService : ISource
    {
        Task<byte[]> GetMediaFromUId(string uId);

        Task<byte[]> GetMediaThumbnailFromUId(string uId, int width, int height);

        Task<byte[]> GetFilledMediaThumbnailFromUId(string uId, int width, int height);
    }
}
