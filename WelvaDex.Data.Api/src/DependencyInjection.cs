/*
 * Registers each data-layer service interface with its implementation in Xamarin.Forms'
 * DependencyService, so that resolving an interface returns these classes. Init must run before
 * any DependencyService.Get for these interfaces, or the lookup has no implementation to return.
 */
using WelvaDex.Data.Api.Services;
using WelvaDex.Data.Source;
using Xamarin.Forms;

namespace WelvaDex.Data.Api
{
	public static class DependencyInjection
	{
		/// <summary>
		/// Makes twelve registrations, one per interface. Feedback is routed to the forum-backed
		/// DiscourseService, and IAuthService to AuthService, which talks to the separate auth
		/// endpoint.
		/// </summary>
		public static void Init()
		{
            //Services
            DependencyService.Register<IAuthService, AuthService>();
            DependencyService.Register<ICapturePackService, CapturePackService>();
            DependencyService.Register<IChatService, ChatServices>();
            DependencyService.Register<IDeviceService, DeviceService>();
            DependencyService.Register<IFeedbackService, DiscourseService>();
            DependencyService.Register<IGroupService, GroupService>();
            DependencyService.Register<IGroupUserService, GroupUserService>();
            DependencyService.Register<IMediaService, MediaService>();
            DependencyService.Register<INotificationService, NotificationService>();
            DependencyService.Register<ITimelineService, TimelineService>();
            DependencyService.Register<ITopicService, TopicService>();
            DependencyService.Register<IUpperService, UppperService>();
		}
	}
}
