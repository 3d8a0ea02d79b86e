/*
 * Caches topic data under four keys, each holding one dictionary. Single topics and topic details
 * are keyed by topic id, while topic lists and per-role topic lists are keyed by group id, each
 * group mapping to a list of entries told apart by ShowAll or Role. Every read loads the whole
 * dictionary from Cache and falls back to an empty one. Every change loads it, edits it in memory
 * and writes it all back with a seven-day span, so edits are lost unless the matching Commit
 * method runs afterwards. RemoveTopicFromLists edits both list dictionaries but not the
 * single-topic or details dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelvaDex.App.Caching.Interfaces;
using WelvaDex.App.Caching.Objects;
using WelvaDex.Data.Models;

namespace WelvaDex.App.Caching
{
    /// <summary>
    /// Gets Cache from CacheBaseService and implements ITopicCacheService; the class keeps no state
    /// of its own between calls, only constant keys.
    /// </summary>
    public class TopicCacheService : CacheBaseService, ITopicCacheService
    {
        /// <summary>
        /// Key for the dictionary of single topics by topic id. Details use a separate key, so the
        /// same id can hold two different Topic values.
        /// </summary>
        private const string TOPICS_CACHE_KEY = "topic";
        /// <summary>
        /// Key for the dictionary from group id to that group's topic lists, one entry per ShowAll
        /// value.
        /// </summary>
        private const string LIST_TOPICS_CACHE_KEY = "group.topicList";
        private const string TOPIC_DETAILS_CACHE_KEY = "topic.details";
        /// <summary>
        /// The per-role lists use this key, and Clear empties it along with the other keys.
        /// </summary>
        private const string _CURRENT_USER_LIST_TOPICS_FOR_ROLE_CACHE_KEY = "profile.topicsForGroupAndrole";

        #region Cache service base

        /// <summary>
        /// Empties the single-topic, topic-list, topic-details and per-role topic-list keys.
        /// </summary>
        public override void Clear()
        {
            Cache.Empty(TOPICS_CACHE_KEY);
            Cache.Empty(LIST_TOPICS_CACHE_KEY);
            Cache.Empty(TOPIC_DETAILS_CACHE_KEY);
            Cache.Empty(_CURRENT_USER_LIST_TOPICS_FOR_ROLE_CACHE_KEY);
        }

        #endregion

        #region Geting and saving object of Topic

        /// <summary>
        /// Get cache entries.
        /// </summary>
        /// <returns>The topic entries.</returns>
        private Dictionary<long, Topic> GetTopicEntries()
        {
            // A missing key and a stored null both give a new empty dictionary, so callers can
            // index and add without null checks. Edits to the result are not stored until
            // CommitTopicCache runs.
            if (Cache.Exists(TOPICS_CACHE_KEY))
            {
                return Cache.Get<Dictionary<long, Topic>>(TOPICS_CACHE_KEY) ?? new Dictionary<long, Topic>();
            }
            else
            {
                return new Dictionary<long, Topic>();
            }

        }

        /// <summary>
        /// Commiting saved cache.
        /// </summary>
        /// <param name="entries">Entries.</param>
        private void CommitTopicCache(Dictionary<long, Topic> entries)
        {
            // Writes the entire dictionary back under one key, so each save or removal rewrites
            // every cached topic and passes a fresh seven-day span.
            Cache.Add(TOPICS_CACHE_KEY, entries, TimeSpan.FromDays(7));
        }

        /// <summary>
        /// Gets the topic. Search cache for the specific 'topicId'
        /// </summary>
        /// <returns>The topic.</returns>
        /// <param name="topicId">Topic identifier.</param>
        public Topic GetTopic(long topicId)
        {
            var entries = GetTopicEntries();
            // Returns null both for an unknown id and for an id saved with a null topic.
            if (!entries.ContainsKey(topicId))
            {
                return null;
            }
            return entries[topicId];
        }

        /// <summary>
        /// Save topic in local cache.
        /// </summary>
        /// <param name="topicId">Topic identifier.</param>
        /// <param name="topic">Topic object.</param>
        public void SaveTopic(long topicId, Topic topic)
        {
            var entries = GetTopicEntries();
            // Overwrites an existing entry or adds a new one; the commit that follows is what
            // stores either change.
            if (entries.ContainsKey(topicId))
            {
                entries[topicId] = topic;
            }
            else
            {
                entries.Add(topicId, topic);
            }
            CommitTopicCache(entries);
        }

        /// <summary>
        /// Clear saved topic.
        /// </summary>
        public void EmptyTopic(long topicId)
        {
            var entries = GetTopicEntries();
            // An unknown id returns before any commit, so the stored dictionary is not rewritten.
            if (!entries.ContainsKey(topicId))
                return;
            
            entries.Remove(topicId);
            CommitTopicCache(entries);
        }

        #endregion

        #region Geting and saving object of List of Topics

        /// <summary>
        /// Get cache entries.
        /// </summary>
        /// <returns>The topic list entries.</returns>
        private Dictionary<long, IList<TopicListCacheObject>> GetTopicListEntries()
        {
            // Same fallback as GetTopicEntries: no key or a null value gives an empty dictionary.
            if (Cache.Exists(LIST_TOPICS_CACHE_KEY))
                return Cache.Get<Dictionary<long, IList<TopicListCacheObject>>>(LIST_TOPICS_CACHE_KEY) ?? new Dictionary<long, IList<TopicListCacheObject>>();

            return new Dictionary<long, IList<TopicListCacheObject>>();                
        }

        /// <summary>
        /// Commit cache entries.
        /// </summary>
        /// <param name="entries">Entries.</param>
        private void CommintTopicListCache(Dictionary<long, IList<TopicListCacheObject>> entries)
        {
            Cache.Add(LIST_TOPICS_CACHE_KEY, entries, TimeSpan.FromDays(7));
        }

        /// <summary>
        /// Gets the topics by group id.
        /// </summary>
        /// <returns>The topics.</returns>
        /// <param name="groupId">Group identifier.</param>
        public TopicListCacheObject GetTopics(long groupId, bool showAll)
        {
            var entries = GetTopicListEntries();
            // Null means either the group has no lists or none with the requested ShowAll value.
            // For example, after only SaveTopics(5, false, ...), GetTopics(5, true) returns null
            // while GetTopics(5, false) returns the saved entry.
            if (!entries.ContainsKey(groupId)) return null;

            return entries[groupId].FirstOrDefault(x => x.ShowAll == showAll);
        }

        /// <summary>
        /// Save the topics.
        /// </summary>
        /// <param name="groupId">Group identifier.</param>
        /// <param name="showAll">If set to <c>true</c> show all topics.</param>
        /// <param name="topics">Topics.</param>
        public void SaveTopics(long groupId, bool showAll, IEnumerable<TopicWithFirstOwner> topics)
        {            
            // Example: with nothing cached, SaveTopics(5, true, a) creates group 5 with one entry,
            // and SaveTopics(5, false, b) then appends a second. SaveTopics(5, true, c) updates
            // the first entry in place, so group 5 keeps one entry per ShowAll value.
            var cacheEntries = GetTopicListEntries();

            if (!cacheEntries.ContainsKey(groupId))
            {
                cacheEntries.Add(groupId, new List<TopicListCacheObject>
                {
                    new TopicListCacheObject
                    {
                        ShowAll = showAll,
                        Topics = topics
                    }
                });
            }
            else if (!cacheEntries[groupId].Any(x => x.ShowAll == showAll))
            {
                appendCacheObjectToList<TopicListCacheObject>(cacheEntries[groupId], new TopicListCacheObject
                {
                    ShowAll = showAll,
                    Topics = topics
                });
            }
            else
            {
                // An entry with this ShowAll value exists here; setting Topics changes that object
                // inside the loaded dictionary, which the commit below writes.
                var obj = cacheEntries[groupId].FirstOrDefault(x => x.ShowAll == showAll);
                if (obj == null)
                {
                    var list = cacheEntries[groupId];
                    obj = new TopicListCacheObject {ShowAll = showAll};
                    appendCacheObjectToList<TopicListCacheObject>(list, obj);
                }
                obj.Topics = topics;
            }
            // Runs after every branch, so each of the three cases is stored in one write.
            CommintTopicListCache(cacheEntries);
        }

        /// <summary>
        /// Empties topic list with specific groupId
        /// </summary>
        /// <param name="groupId">Group identifier.</param>
        public void EmptyTopics(long groupId)
        {
            var entries = GetTopicListEntries();
            // Removes every list for the group, both ShowAll values at once; an unknown group
            // returns without writing.
            if (!entries.ContainsKey(groupId))
                return;
            
            entries.Remove(groupId);
            CommintTopicListCache(entries);
        }

        #endregion

        #region Geting and saving object of Topic Details

        /// <summary>
        /// Details live under their own key, so EmptyTopic leaves details in place and
        /// EmptyTopicDetails leaves the single-topic entry in place.
        /// </summary>
        private Dictionary<long, Topic> GetTopicDetailsEntries()
        {
            if (Cache.Exists(TOPIC_DETAILS_CACHE_KEY))
            {
                return Cache.Get<Dictionary<long, Topic>>(TOPIC_DETAILS_CACHE_KEY) ?? new Dictionary<long, Topic>();
            }
            else
            {
                return new Dictionary<long, Topic>();
            }
        }

        private void CommintTopicDetailsCache(Dictionary<long, Topic> entries)
        {
            Cache.Add(TOPIC_DETAILS_CACHE_KEY, entries, TimeSpan.FromDays(7));
        }

        public Topic GetTopicDetails(long topicId)
        {
            var entries = GetTopicDetailsEntries();
            // Same null rules as GetTopic: an unknown id or a stored null.
            if (!entries.ContainsKey(topicId))
            {
                return null;
            }
            return entries[topicId];
        }

        public void SaveTopicDetails(long topicId, Topic data)
        {
            var entries = GetTopicDetailsEntries();
            if (entries.ContainsKey(topicId))
            {
                entries[topicId] = data;
            }
            else
            {
                entries.Add(topicId, data);
            }
            CommintTopicDetailsCache(entries);
        }

        public void EmptyTopicDetails(long topicId)
        {
            // An unknown id returns without a commit.
            var entries = GetTopicDetailsEntries();
            if (!entries.ContainsKey(topicId))
            {
                return;
            }
            entries.Remove(topicId);
            CommintTopicDetailsCache(entries);
        }

        #endregion

        #region Getting and saving object of list of current user topics

        private Dictionary<long, IList<TopicListForRoleCacheObject>> GetTopicsByRoleEntries()
        {
            // Falls back to an empty dictionary when the key is missing or holds null.
            if (Cache.Exists(_CURRENT_USER_LIST_TOPICS_FOR_ROLE_CACHE_KEY))
            {
                return Cache.Get<Dictionary<long, IList<TopicListForRoleCacheObject>>>(_CURRENT_USER_LIST_TOPICS_FOR_ROLE_CACHE_KEY) ?? new Dictionary<long, IList<TopicListForRoleCacheObject>>();
            }
            else
            {
                return new Dictionary<long, IList<TopicListForRoleCacheObject>>();
            }
        }

        /// <summary>
        /// Commit cache entries.
        /// </summary>
        /// <param name="entries">Entries.</param>
        private void CommintTopicsByRoleCache(Dictionary<long, IList<TopicListForRoleCacheObject>> entries)
        {
            Cache.Add(_CURRENT_USER_LIST_TOPICS_FOR_ROLE_CACHE_KEY, entries, TimeSpan.FromDays(7));
        }

        public TopicListForRoleCacheObject GetTopicsForUserRole(long groupId, TopicRoleKind role)
        {
            var entries = GetTopicsByRoleEntries();
            // Null when the group has no per-role lists or none for this role.
            if (!entries.ContainsKey(groupId))
                return null;

            return entries[groupId].FirstOrDefault(x => x.Role == role);
        }

        /// <summary>
        /// Save the topics.
        /// </summary>
        /// <param name="groupId">Group identifier.</param>
        /// <param name="role">Role kind.</param>
        /// <param name="data">Data.</param>
        public void SaveTopicsForUserRole(long groupId, TopicRoleKind role, IEnumerable<TopicWithFirstOwner> data)
        {            
            // Same three cases as SaveTopics, keyed on Role instead of ShowAll: create the group,
            // append an entry for a new role, or replace Topics on the existing entry for that
            // role.
            var cacheEntries = GetTopicsByRoleEntries();

            if (!cacheEntries.ContainsKey(groupId))
            {
                cacheEntries.Add(groupId, new List<TopicListForRoleCacheObject>
                {
                    new TopicListForRoleCacheObject
                    {
                        Role = role,
                        Topics = data
                    }
                });
            }
            else if (!cacheEntries[groupId].Any(x => x.Role == role))
            {
                appendCacheObjectToList<TopicListForRoleCacheObject>(cacheEntries[groupId], new TopicListForRoleCacheObject
                {
                    Role = role,
                    Topics = data
                });
            }
            else
            {
                // The matching entry is changed in place inside the loaded dictionary, and the
                // commit below stores it.
                var obj = cacheEntries[groupId].FirstOrDefault(x => x.Role == role);
                if (obj == null)
                {
                    var list = cacheEntries[groupId];
                    obj = new TopicListForRoleCacheObject {Role = role};
                    appendCacheObjectToList<TopicListForRoleCacheObject>(list, obj);
                }
                obj.Topics = data;
            }
            CommintTopicsByRoleCache(cacheEntries);

        }

        #endregion

        /// <summary>
        /// Delete the topic from any list in cache if exists.
        /// </summary>
        /// <param name="groupId">Group identifier.</param>
        /// <param name="topicId">Topic identifier.</param>
        public void RemoveTopicFromLists(long groupId, long topicId)
        {            
            // Only the two list dictionaries change, and each is committed only if it holds the
            // group.
            var cacheEntries = GetTopicListEntries();
            if (cacheEntries.ContainsKey(groupId))
            {                
                foreach (var entry in cacheEntries[groupId])
                {
                    // Where builds a deferred sequence over the previous Topics that skips items
                    // whose Id equals topicId. For example, ids 1, 2, 3 with topicId 2 yield 1 and
                    // 3.
                    entry.Topics = entry.Topics.Where(t => t.Id != topicId);
                }
                CommintTopicListCache(cacheEntries);
            }

            var cacheOwnRepo = GetTopicsByRoleEntries();
            if (cacheOwnRepo.ContainsKey(groupId))
            {                
                // Applies the same filter to every role's list for the group.
                foreach (var entry in cacheOwnRepo[groupId])
                {
                    entry.Topics = entry.Topics.Where(t => t.Id != topicId);
                }
                CommintTopicsByRoleCache(cacheOwnRepo);
            }
        }
    }
}
