/*
 * Declares topic cache operations: get, save and empty single topics and topic details by topic
 * id, and topic lists by group id and ShowAll flag. It adds per-role topic lists by group id and
 * role, and removal of one topic from a group's lists.
 */
using System.Collections.Generic;
using WelvaDex.Data.Models;
using WelvaDex.App.Caching.Objects;

namespace WelvaDex.App.Caching.Interfaces
{
    public interface ITopicCacheService : ICacheService
    {
        Topic GetTopic(long topicId);

        Topic GetTopicDetails(long topicId);

        TopicListCacheObject GetTopics(long groupId, bool showAll);

        TopicListForRoleCacheObject GetTopicsForUserRole(long groupId, TopicRoleKind role);
        
        void SaveTopic(long topicId, Topic topic);

        void SaveTopicDetails(long topicId, Topic data);

        void SaveTopics(long groupId, bool showAll, IEnumerable<TopicWithFirstOwner> topics);

        void SaveTopicsForUserRole(long groupId, TopicRoleKind role, IEnumerable<TopicWithFirstOwner> data);
        
        void EmptyTopic(long topicId);

        void EmptyTopics(long groupId);

        void EmptyTopicDetails(long topicId);

        /// <summary>
        /// In TopicCacheService this filters the topic out of the group's topic lists and per-role
        /// lists only, leaving its single-topic and details entries cached.
        /// </summary>
        void RemoveTopicFromLists(long groupId, long topicId);

    }
}
