/*
 * Each method wraps one call to the data-layer group source held in the base class's service
 * field, and several of them derive their answer from the same GetGroup call. No state is kept
 * between calls, so IsGroupExists, IsTopicExistsInGroup, GetFirstTopic and GetTopics each fetch
 * the group again. Read methods catch every exception and return null or false, so a caller cannot
 * tell a failure from a missing result. GetList, RemoveUser, RemoveImage and PutImage let errors
 * propagate instead. The removal and image methods skip id 0 without calling the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WelvaDex.Data.Models;
using WelvaDex.Data.Source;

namespace WelvaDex.App.Services
{
    /// <summary>
    /// Group operations. Most of them turn failures into null or false.
    /// </summary>
    public class GroupService : ServiceBase<IGroupService>, WelvaDex.App.Services.Interfaces.IGroupService
    {
        public async Task<Group> RenameGroup(long groupId, string name)
        {
            try
            {
                return await service.RenameGroup(groupId, name).ConfigureAwait(false);
            }
            catch
            {
                return null;
            }
        }

        public async Task<Group> GetGroup(long groupId)
        {
            try
            {
                return await service.GetGroup(groupId).ConfigureAwait(false);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// False covers a null group as well as any thrown error.
        /// </summary>
        public async Task<bool> IsGroupExists(long groupId)
        {
            try
            {
                return await service.GetGroup(groupId).ConfigureAwait(false) != null;
            }
            catch
            {
                return false;
            }
        }

        public async Task<IEnumerable<Group>> GetList()
        {
            // Groups without topics are hidden. Unlike the other calls, failures here are not
            // caught.
            return (await service.GetList()).Where(g => g.TopicsCount > 0);
        }

        public async Task<bool> IsTopicExistsInGroup(long groupId, long topicId)
        {
            try
            {
                // A null group or a null Topics collection gives null here, so the next line
                // returns false instead of throwing.
                var topics = (await service.GetGroup(groupId).ConfigureAwait(false))?.Topics;
                // False also when no topic in the group has the given id.
                return topics?.FirstOrDefault(t => t.Id == topicId) != null;
            }
            catch
            {
                return false;
            }
        }

        public async Task<Topic> GetFirstTopic(long groupId)
        {
            try
            {
                // A null group throws inside the try and ends up as null.
                return (await service.GetGroup(groupId).ConfigureAwait(false)).Topics.FirstOrDefault();
            }
            catch
            {
                return null;
            }
        }

        public async Task<IEnumerable<Topic>> GetTopics(long groupId)
        {
            try
            {
                // Null means the call failed or the group is null; otherwise the group's Topics
                // are returned as they came back.
                return (await service.GetGroup(groupId).ConfigureAwait(false))?.Topics;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The Where filters are deferred, so they run only when the caller enumerates the result,
        /// outside this try. Errors raised then, such as a missing session user, reach the caller
        /// instead of becoming null.
        /// </summary>
        public async Task<IEnumerable<GroupUser>> GetUsers(long GroupId, bool exculdeCurrent = false, bool excludePendingUsers = false)
        {
            try
            {
                var users = await service.GetUserList(GroupId).ConfigureAwait(false);
                // Excludes the signed-in user by comparing the account token with the session
                // subject.
                if (exculdeCurrent)
                    users = users.Where(x => x.Upper?.KeeperToken != Core.Application.Current.Session.User.Sub);
                // Users still pending account creation have a non-blank token and are filtered
                // out.
                if (excludePendingUsers)
                    users = users.Where(x => string.IsNullOrWhiteSpace(x.Upper?.PendingCreationToken));
                // A user whose Upper is null has a null token. That differs from a non-null Sub,
                // so such users are kept by the first filter and also pass the pending filter.
                return users;
            }
            catch
            {
                return null;
            }
        }

        public async Task<GroupUser> GetCurrentGroupUser(long groupId)
        {
            try
            {
                return await service.GetUserInfosForGroup(groupId).ConfigureAwait(false);
            }
            catch
            {
                return null;
            }
        }


        public async Task<Group> CreateGroup(string name, GroupKind kind)
        {
            try
            {
                // Without ConfigureAwait(false), the continuation resumes on the caller's context,
                // unlike most calls here.
                return await service.CreateGroup(name, kind);
            }
            catch
            {
                return null;
            }
        }

        public async Task<SimplifiedGroup> GetSimplifiedGroup(long groupId)
        {
            try
            {
                return await service.GetSimplifiedGroup(groupId);
            }
            catch
            {
                return null;
            }
        }

        public async Task RemoveUser(long groupUserId)
        {
            // An id of 0 means no saved item, so nothing is sent.
            if (groupUserId == 0) return;
            // Remove and upload failures propagate to the caller. They are not turned into null.
            await service.RemoveUser(groupUserId).ConfigureAwait(false);
        }

        public async Task RemoveImage(long groupId)
        {
            // Failures from RemoveLogo are not caught and reach the caller.
            if (groupId == 0) return;
            await service.RemoveLogo(groupId).ConfigureAwait(false);
        }

        public async Task PutImage(long groupId, System.IO.Stream fileStream, string filePath)
        {
            // The short overload hands null for both callbacks.
            await PutImage(groupId, fileStream, filePath, null, null);
        }

        public async Task PutImage(long groupId, System.IO.Stream fileStream, string filePath, Action<double> onProgress, Action<bool> onComplete)
        {
            if (groupId == 0) return;
            // The callbacks are passed through unchanged, and upload errors are not caught here.
            await service.PostLogoFile(groupId, fileStream, filePath, onProgress, onComplete);
        }


    }
}
