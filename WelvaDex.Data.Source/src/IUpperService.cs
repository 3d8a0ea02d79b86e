/*
 * Initializes the account and returns the resulting Upper model.
 */
using WelvaDex.Data.Models;
using System.Threading.Tasks;

namespace WelvaDex.Data.Source
{
    public interface IUpperService: ISource
    {
        Task<Upper> InitializeAccount();
    }
}
