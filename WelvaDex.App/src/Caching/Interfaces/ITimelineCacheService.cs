/*
 * Caches one TimelinePage per topic id, with get, save and empty operations plus Clear.
 */
using WelvaDex.Data.Models;

namespace WelvaDex.App.Caching.Interfaces
{
    public interface ITimelineCacheService : ICacheService
    {
        TimelinePage GetTimeline(long topicId);

        void SaveTimeline(long topicId, TimelinePage page);

        void EmptyTimeline(long topicId);

    }
}
