/*
 * Declares the asynchronous group operations: existence checks, lookups of a group, its topics and
 * its users, creation and renaming, user removal, and setting or removing the group image. Most
 * members take a long group id; RemoveUser takes a group-user id instead.
 */
using WelvaDex.Data.Models;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace WelvaDex.App.Services.Interfaces
{
    public interface IGroupService : IServiceBase
    {

        Task<bool> IsGroupExists(long groupId);

        Task<bool> IsTopicExistsInGroup(long groupId, long topicId);
        Task<Group> GetGroup(long groupId);

        Task<Topic> GetFirstTopic(long groupId);
        Task<IEnumerable<Group>> GetList();

        Task<IEnumerable<Topic>> GetTopics(long groupId);
        /// <summary>
        /// Both flags default to false, so a call with only the id applies neither exclusion.
        /// </summary>
        Task<IEnumerable<GroupUser>> GetUsers(long GroupId, bool exculdeCurrent = false, bool excludePendingUsers = false);
        Task<GroupUser> GetCurrentGroupUser(long groupId);
        Task<Group> CreateGroup(string name, GroupKind kind);
        Task<SimplifiedGroup> GetSimplifiedGroup(long groupId);
        Task<Group> RenameGroup(long groupId, string name);
        Task RemoveUser(long groupUserId);

        Task RemoveImage(long groupId);

        Task PutImage(long groupId, Stream fileStream, string filePath);

        /// <summary>
        /// This overload adds onProgress, which takes a double, and onComplete, which takes a bool;
        /// the three-argument overload has neither.
        /// </summary>
        Task PutImage(long groupId, Stream fileStream, string filePath, System.Action<double> onProgress, System.Action<bool> onComplete);
    }
}
