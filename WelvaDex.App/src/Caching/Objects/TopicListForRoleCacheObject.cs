/*
 * A group's cached topic list, told apart from the group's other lists by Role.
 */
using WelvaDex.Data.Models;

namespace WelvaDex.App.Caching.Objects
{
    public class TopicListForRoleCacheObject : TopicListCacheBaseObject
    {
        public TopicRoleKind Role { get; set; }
    }
}
