using System.Threading.Tasks;
using WelvaDex.Data.Models;
using WelvaDex.Data.Source;

namespace WelvaDex.Data.Api.Services
{
    /// <summary>
    /// Account set-up on the API side. Returns null on any unsuccessful response.
    /// </summary>
    public class UppperService : ServiceBase, IUpperService
    {
        /// <summary>
        /// A bodyless PUT on the user's path creates the caller's Upper when missing and returns
        /// it; calling it again returns the same record.
        /// </summary>
        public async Task<Upper> InitializeAccount()
        {
            var result = await PutAsync<Upper>("uppers/user").ConfigureAwait(false);
            if (result.IsSuccess)
                return result.Data;
            return null;
        }

        public UppperService() : base("application/json")
        {
        }
    }
}
