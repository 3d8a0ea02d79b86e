/*
 * Returns media bytes for a UId, with or without a width and height; unlike the services, it does
 * not extend IServiceBase.
 */
using System.Threading.Tasks;

namespace WelvaDex.App.Services.Interfaces
{
    public interface IMediaService
    {
        Task<byte[]> GetFromUId(string UId);
        Task<byte[]> GetFromUId(string UId, int width, int height);
        Task<byte[]> GetFilledFromUId(string UId, int width, int height);
    }
}
