/*
 * Wires up the app's services at startup. DependencyInjection.Init runs first, then each service
 * interface is registered with the Xamarin.Forms DependencyService against its implementation, so
 * later DependencyService lookups for these interfaces return those types. The registrations fall
 * into two groups: the app services and the caching services.
 */
using WelvaDex.Core;
using WelvaDex.App.Services;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.Data.Api;
using WelvaDex.App.Caching.Interfaces;
using WelvaDex.App.Caching;

using Xamarin.Forms;

namespace WelvaDex.App
{
    public static class Source
    {
        public static void Init()
        {
            DependencyInjection.Init();

            DependencyService.Register<IAuthentication, AuthenticationService>();
            DependencyService.Register<IAvatarService, AvatarService>();
            DependencyService.Register<IChatroomService, ChatroomService>();
            DependencyService.Register<IDeviceService, DeviceService>();
            DependencyService.Register<IGroupService, GroupService>();
            DependencyService.Register<IGroupUserService, GroupUserService>();
            DependencyService.Register<IMediaService, MediaService>();
            // Two different interfaces are named INotificationService, one among the services and
            // one in the caching layer, so each is written with its namespace to pick the right
            // one.
            DependencyService.Register<Services.Interfaces.INotificationService, NotificationService>();
            DependencyService.Register<ITimelineService, TimelineService>();
            DependencyService.Register<ITopicService, TopicService>();
            DependencyService.Register<IUpperService, UpperService>();
            DependencyService.Register<IUserService, UserService>();

            // From here on the registrations cover the caching layer.
            DependencyService.Register<ICachingCommandService, CachingCommandsService>();
            DependencyService.Register<Caching.Interfaces.INotificationService, NotificationCacheSevice>();
            DependencyService.Register<IGroupCacheService, GroupCacheService>();
            DependencyService.Register<ITimelineCacheService, TimelineCacheService>();
            DependencyService.Register<ITopicCacheService, TopicCacheService>();
        }
    }
}
