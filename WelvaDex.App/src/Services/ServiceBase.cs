/*
 * Gives each app service a data-source object, and optionally a cache object, both created by
 * their factories when the service is constructed. The base constructor runs first, so service is
 * set before cacheService.
 */
using WelvaDex.App.Caching;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.Data.Source;


using IServiceBase = WelvaDex.App.Services.Interfaces.IServiceBase;


namespace WelvaDex.App.Services
{
	public abstract class ServiceBase : IServiceBase
	{
	}
	
	public class ServiceBase<TSource> : ServiceBase
		where TSource : class, ISource
	{
		protected TSource service;

		public ServiceBase()
		{
			service = Data.Source.Factory.Instantiate<TSource>();
		}
	}

	public class ServiceBase<TSource, TCache> : ServiceBase<TSource>
		where TSource : class, ISource
		where TCache : class, ICacheService
	{
		protected TCache cacheService;

		public ServiceBase()
		{
			cacheService = Caching.Factory.Instantiate<TCache>();
		}
	}
}
