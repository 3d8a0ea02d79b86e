/*
 * Resolves app-level services through the Xamarin.Forms DependencyService, limited to IServiceBase
 * types. The typed properties call Instantiate on every access and keep nothing. The ref overloads
 * let a caller store the resolved service in its own field: one always overwrites the field, the
 * other fills it only while it is still null.
 */
using WelvaDex.App.Services.Interfaces;
using Xamarin.Forms;
using IServiceBase = WelvaDex.App.Services.Interfaces.IServiceBase;


namespace WelvaDex.App.Services
{
	public static partial class Factory
	{
		public static TService Instantiate<TService>()
			where TService : class, IServiceBase
		{
			return DependencyService.Resolve<TService>();
		}

		public static void Instantiate<TService>(ref TService privateObject)
			where TService : class, IServiceBase
		{
			privateObject = Instantiate<TService>();
		}

		/// <summary>
		/// This gives lazy per-field caching. The first call with a null field resolves and stores
		/// the service, and later calls return the stored object without resolving again.
		/// </summary>
		public static TService ReturnInstance<TService>(ref TService privateObject)
			where TService : class, IServiceBase
		{

			if (privateObject == null)
				privateObject = Instantiate<TService>();
			return privateObject;
		}
	}

	public static partial class Factory
	{
		public static IUserService UserService => Instantiate<IUserService>();
		public static IUpperService UpperService => Instantiate<IUpperService>();
		public static ITopicService TopicService => Instantiate<ITopicService>();
		public static IGroupService GroupService => Instantiate<IGroupService>();
		public static IGroupUserService GroupUserService => Instantiate<IGroupUserService>();
		public static INotificationService NotificationService => Instantiate<INotificationService>();
	}
}
