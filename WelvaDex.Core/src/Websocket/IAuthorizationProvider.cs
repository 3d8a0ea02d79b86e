/*
 * Contract that asynchronously yields an authorization token string.
 */
using System.Threading.Tasks;

namespace WelvaDex.Core.Websocket
{
    public interface IAuthorizationProvider
    {
        Task<string> GetAuthorizationTokenAsync();
    }
}
