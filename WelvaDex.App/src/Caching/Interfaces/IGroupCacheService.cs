/*
 * Declares per-group cache operations keyed by group id: get, save and empty the current group
 * user, the group details and the group user list. It also covers an unkeyed list of the user's
 * groups and a check for whether an id is among the cached groups. It extends ICacheService, so
 * implementations also provide Clear.
 */
using System.Collections.Generic;
using WelvaDex.Data.Models;
using WelvaDex.App.Caching.Objects;

namespace WelvaDex.App.Caching.Interfaces
{
    public interface IGroupCacheService : ICacheService
    {
        bool CacheGroupsContainsId(long id);

        void EmptyCurrentGroupUser(long groupId);
        
        void EmptyGroupDetails(long groupId);

        void EmptyGroupUsers(long groupId);

        void EmptyUserGroups();

        GroupUser GetCurrentGroupUser(long groupId);

        GroupDetailCacheObject GetGroupDetails(long groupId);

        IEnumerable<GroupUser> GetGroupUsers(long groupId);

        IEnumerable<Group> GetUserGroups();

        void SaveCurrentGroupUser(long groupId, GroupUser groupUser);

        void SaveGroupDetails(long groupId, GroupDetailCacheObject data);

        void SaveGroupUsers(long groupId, IEnumerable<GroupUser> groupUsers);

        void SaveUserGroups(IEnumerable<Group> groups);

    }
}
