/*
 * Gives access to the cache services and wipes all cached data. Service instances come from the
 * Xamarin.Forms DependencyService, so a service is only available after its implementation has
 * been registered there. The ref overloads let a caller fill a private field either
 * unconditionally or lazily. CleanCompleteCache does not use the DependencyService; it builds each
 * cache service itself by reflection.
 */
using System;
using System.Linq;
using System.Reflection;
using WelvaDex.App.Caching.Interfaces;
using Xamarin.Forms;

namespace WelvaDex.App.Caching
{
    public static class Factory
    {
        public static TService Instantiate<TService>() where TService : class, ICacheService
        {
            return DependencyService.Resolve<TService>();
        }
        
        public static void Instantiate<TService>(ref TService privateObject) where TService : class, ICacheService
        {
            privateObject = Instantiate<TService>();
        }
        
        /// <summary>
        /// Resolves only when the field is null, so later calls return the same stored object.
        /// </summary>
        public static TService ReturnInstance<TService>(ref TService privateObject) where TService : class, ICacheService
        {
            if (privateObject == null) privateObject = Instantiate<TService>();
            
            return privateObject;
        }

        public static void CleanCompleteCache()
        {
            // Finds every concrete CacheBaseService subclass in the assembly and creates it
            // through its parameterless constructor. Instances are only created as the foreach
            // pulls them, because the query is deferred.
            var types = Assembly.GetAssembly(typeof(CacheBaseService)).GetTypes()
                .Where(t => t.IsClass && !t.IsAbstract && t.IsSubclassOf(typeof(CacheBaseService)))
                .Select(t => Activator.CreateInstance(t) as CacheBaseService);

            foreach (var type in types)
            {
                type.Clear();
            }
        }

        /// <summary>
        /// No field holds the result, so each access resolves again through DependencyService.
        /// </summary>
        public static ICachingCommandService CachingCommandService => Instantiate<ICachingCommandService>();

        public static IGroupCacheService GroupCacheService => Instantiate<IGroupCacheService>();

        public static ITopicCacheService TopicCacheService => Instantiate<ITopicCacheService>();

        public static INotificationService NotificationService => Instantiate<INotificationService>();
    }
}
