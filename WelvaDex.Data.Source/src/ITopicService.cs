/*
 * Async topic operations within a group: listing topics for a role or in full, creating, joining
 * and leaving, inviting by email, editing name, summary, lock and state, changing member roles,
 * and uploading or removing the topic logo. List calls return TopicWithFirstOwner items,
 * single-topic calls return a Topic.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using WelvaDex.Data.Models;

namespace WelvaDex.Data.Source
{
    public interface ITopicService : ISource
    {
        Task<IEnumerable<TopicWithFirstOwner>> GetTopicsForRole(long groupId, UserRole forRole);

        Task<TopicMember> ChangeUserRole(long topicMemberId, UserRole role);

        Task<Topic> CreateTopic(long groupId, string name, bool privateTopic);

        Task<Topic> Join(long topicId);
        Task<Topic> Leave(long topicId);

        Task<IEnumerable<TopicWithFirstOwner>> GetGroupTopics(long groupId);

        Task<IEnumerable<TopicWithFirstOwner>> GetAllGroupTopics(long groupId);

        /// <summary>
        /// Invites several email addresses in one call; the single asOwner flag covers every
        /// address, and the bool reports the outcome.
        /// </summary>
        Task<bool> InviteUserOnTopic(long topicId, IEnumerable<string> emailsToInvite, bool asOwner);

        Task<Topic> GetTopic(long id);

        Task<Topic> RenameTopic(long id, string name);

        Task RemoveTopic(long id);

        Task<Topic> EditTopic(long id, string summary, bool isLocked);

        Task<Topic> ChangeTopicState(long id, TopicState state);

        Task<Topic> UpdateSummary(long id, string summary);

        Task LockTopic(long id, bool locked);

        Task RemoveUserFromTopic(long id);

        Task<Topic> RemoveLogo(long topicId);

        Task<Topic> PostLogoFile(long topicId, System.IO.Stream fileStream, string filePath);

        /// <summary>
        /// Logo upload overload that also reports progress and completion to the given callbacks.
        /// </summary>
        Task<Topic> PostLogoFile(long topicId, System.IO.Stream fileStream, string filePath, Action<double> onProgress, Action<bool> onComplete);
    }
}
