/*
 * Exposes one call, InitializeAccount, which returns an Upper asynchronously.
 */
using WelvaDex.Data.Models;
using System.Threading.Tasks;

namespace WelvaDex.App.Services.Interfaces
{
    public interface IUpperService : IServiceBase
    {
        Task<Upper> InitializeAccount();
    }
}
