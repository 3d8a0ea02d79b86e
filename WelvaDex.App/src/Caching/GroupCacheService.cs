/*
 * Caches a user's group list and three per-group stores: details, member lists and the current
 * user's own group profile. Each per-group store is one dictionary keyed by group id and saved
 * under its own key. Every save or removal reads the whole dictionary, changes one entry and
 * writes it all back with a 7-day expiry, so the expiry covers all groups in that store together.
 * Clear wipes the group list and all three stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelvaDex.App.Caching.Interfaces;
using WelvaDex.App.Caching.Objects;
using WelvaDex.Data.Models;

namespace WelvaDex.App.Caching
{
    public class GroupCacheService : CacheBaseService, IGroupCacheService
    {
        private const string GROUP_CACHE_KEY     = "user.groupList";
        private const string GROUP_DETAILS_KEY   = "group.details";
        private const string GROUP_USERS_KEY     = "group.users";
        private const string GROUP_USER_PROFILE_KEY = "group.userProfile";

        /// <summary>
        /// Returns false when no group list is cached, as well as when the list lacks the id.
        /// </summary>
        public bool CacheGroupsContainsId(long id)
        {
            var groups = Cache.Get<IEnumerable<Group>>(GROUP_CACHE_KEY);
            
            if (groups == null)
                return false;

            return groups.Any(g => g.Id == id);
        }

        public override void Clear()
        {
            Cache.Empty(GROUP_CACHE_KEY, GROUP_DETAILS_KEY, GROUP_USERS_KEY, GROUP_USER_PROFILE_KEY);
        }

        /// <summary>
        /// Gives an empty list rather than null when nothing is cached, unlike the per-group
        /// getters below.
        /// </summary>
        public IEnumerable<Group> GetUserGroups()
        {
            var value = Cache.Get<IEnumerable<Group>>(GROUP_CACHE_KEY);
            return value ?? new List<Group>();
        }

        public void SaveUserGroups(IEnumerable<Group> groups)
        {
            Cache.Add(GROUP_CACHE_KEY, groups, TimeSpan.FromDays(7));
        }

        public void EmptyUserGroups()
        {
            Cache.Empty(GROUP_CACHE_KEY);
        }

        /// <summary>
        /// Gives an empty dictionary when the key is absent, or when it exists but has expired or
        /// cannot be read.
        /// </summary>
        Dictionary<long, GroupDetailCacheObject> GetGroupDetailsEntries()
        {
            // Skips the read entirely when the key is absent.
            if (!Cache.Exists(GROUP_DETAILS_KEY))
                return new Dictionary<long, GroupDetailCacheObject>();
            
            return Cache.Get<Dictionary<long, GroupDetailCacheObject>>(GROUP_DETAILS_KEY) ??
                   new Dictionary<long, GroupDetailCacheObject>();
        }

        void CommitGroupDetailsCache(Dictionary<long, GroupDetailCacheObject> entries)
        {
            Cache.Add(GROUP_DETAILS_KEY, entries, TimeSpan.FromDays(7));
        }
        
        /// <summary>
        /// Returns null, not an empty object, when the id has no entry, so callers must null-check.
        /// </summary>
        public GroupDetailCacheObject GetGroupDetails(long groupId)
        {
            var entries = GetGroupDetailsEntries();
            if (!entries.ContainsKey(groupId))
                return null;

            return entries[groupId];
        }

        /// <summary>
        /// Overwrites any earlier entry for the same id. Saving group 5 when groups 3 and 5 are
        /// stored keeps 3 and replaces 5, and the 7-day expiry restarts for both.
        /// </summary>
        public void SaveGroupDetails(long groupId, GroupDetailCacheObject data)
        {
            var entries = GetGroupDetailsEntries();
            if (entries.ContainsKey(groupId))
                entries[groupId] = data;
            else 
                entries.Add(groupId, data);
            
            CommitGroupDetailsCache(entries);
        }

        /// <summary>
        /// When the id is absent it returns without writing, so the stored dictionary's expiry is
        /// not restarted.
        /// </summary>
        public void EmptyGroupDetails(long groupId)
        {
            var entries = GetGroupDetailsEntries();
            if (!entries.ContainsKey(groupId))
                return;
            
            entries.Remove(groupId);
            
            CommitGroupDetailsCache(entries);
        }

        Dictionary<long, IEnumerable<GroupUser>> GetGroupUsersEntries()
        {
            return Cache.Get<Dictionary<long, IEnumerable<GroupUser>>>(GROUP_USERS_KEY) ??
                   new Dictionary<long, IEnumerable<GroupUser>>();
        }

        void CommitGroupUsersCache(Dictionary<long, IEnumerable<GroupUser>> entries)
        {
            Cache.Add(GROUP_USERS_KEY, entries, TimeSpan.FromDays(7));
        }

        /// <summary>
        /// Returns null for a group with no cached entry, which is distinct from a cached empty
        /// member list.
        /// </summary>
        public IEnumerable<GroupUser> GetGroupUsers(long groupId)
        {
            var entries = GetGroupUsersEntries();
            if (!entries.ContainsKey(groupId))
                return null;

            return entries[groupId];
        }

        /// <summary>
        /// Replaces the whole member list for the group; it does not merge with the previous list.
        /// </summary>
        public void SaveGroupUsers(long groupId, IEnumerable<GroupUser> groupUsers)
        {
            var entries = GetGroupUsersEntries();
            if (entries.ContainsKey(groupId))
                entries[groupId] = groupUsers;
            else 
                entries.Add(groupId, groupUsers);
            
            CommitGroupUsersCache(entries);
        }

        public void EmptyGroupUsers(long groupId)
        {
            var entries = GetGroupUsersEntries();
            if (!entries.ContainsKey(groupId))
                return;
            
            entries.Remove(groupId);
            
            CommitGroupUsersCache(entries);
        }

        private Dictionary<long, GroupUser> GetGroupUserEntries()
        {
            return Cache.Get<Dictionary<long, GroupUser>>(GROUP_USER_PROFILE_KEY) ??
                   new Dictionary<long, GroupUser>();
        }

        private void CommitGroupUserCache(Dictionary<long, GroupUser> entries)
        {
            Cache.Add(GROUP_USER_PROFILE_KEY, entries, TimeSpan.FromDays(7));
        }

        /// <summary>
        /// Null means no profile is cached for this group.
        /// </summary>
        public GroupUser GetCurrentGroupUser(long groupId)
        {
            var entries = GetGroupUserEntries();
            if (!entries.ContainsKey(groupId))
                return null;

            return entries[groupId];
        }

        /// <summary>
        /// Same read-modify-write pattern as SaveGroupDetails, under the profile key.
        /// </summary>
        public void SaveCurrentGroupUser(long groupId, GroupUser groupUser)
        {
            var entries = GetGroupUserEntries();

            if (entries.ContainsKey(groupId))
                entries[groupId] = groupUser;
            else 
                entries.Add(groupId, groupUser);
            
            CommitGroupUserCache(entries);
        }

        /// <summary>
        /// Does nothing, and writes nothing, when the group has no entry.
        /// </summary>
        public void EmptyCurrentGroupUser(long groupId)
        {
            var entries = GetGroupUserEntries();
            if (!entries.ContainsKey(groupId))
                return;
            
            entries.Remove(groupId);
            
            CommitGroupUserCache(entries);
        }
    }
}
