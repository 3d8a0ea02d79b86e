/*
 * Passes InitializeAccount straight through to the Upper data source and returns its result.
 */
using System.Threading.Tasks;

using WelvaDex.Data.Models;

using IUpperService = WelvaDex.Data.Source.IUpperService;

namespace WelvaDex.App.Services
{
	public class UpperService : ServiceBase<IUpperService> , Interfaces.IUpperService
	{
		public async Task<Upper> InitializeAccount()
		{
			return await service.InitializeAccount();
		}
	}
}
