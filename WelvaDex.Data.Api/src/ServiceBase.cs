/*
 * Base for API services that points every subclass at Settings.APIServiceEndpoint, sending JSON
 * unless told otherwise.
 */
using WelvaDex.Core;
using WelvaDex.Core.REST;

namespace WelvaDex.Data.Api
{
	public abstract class ServiceBase : RESTServiceBase
	{
		protected ServiceBase(string mediaType = "application/json") : base(Settings.APIServiceEndpoint,mediaType)
		{
		}
	}
}
