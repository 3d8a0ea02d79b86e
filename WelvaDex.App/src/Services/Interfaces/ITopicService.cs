/*
 * Declares topic operations within a group: listing topics with their first owner, lookup,
 * creation and editing, email invitations, membership and role changes, privacy, renaming, summary
 * and image handling. Every member returns a Task except OnTopicMemberRemovedFromTopic, which is a
 * synchronous void taking a group id and a topic id.
 */
using WelvaDex.Data.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace WelvaDex.App.Services.Interfaces
{
    public interface ITopicService : IServiceBase
    {
        Task<IEnumerable<TopicWithFirstOwner>> GetGroupTopics(long groupId);

        Task<IEnumerable<TopicWithFirstOwner>> GetAllGroupTopics(long groupId);

        Task<IEnumerable<TopicWithFirstOwner>> GetTopicsForRole(long groupId, TopicRoleKind forRole);
        Task<Topic> GetTopic(long topicId);


        Task<Topic> CreateTopic(long groupId, string name, bool isClosed);
        Task<Topic> EditTopic(long topicId, string summary, bool isLocked);

        /// <summary>
        /// A single asOwner flag covers the whole email list, so inviting some people as owners and
        /// others as members takes two calls.
        /// </summary>
        Task<bool> InviteUserOnTopic(long topicId, IEnumerable<string> emailsToInvite, bool asOwner);
        Task DeleteTopicMember(long topicMemberId);
        Task SetPrivate(long topicId, bool locked);

        Task RemoveImage(long topicId);

        Task Join(long topicId);

        Task Leave(long topicId);


        Task PutImage(long topicId, Stream fileStream, string filePath);

        Task PutImage(long topicId, Stream fileStream, string filePath, Action<double> onProgress, Action<bool> onComplete);

        Task<Topic> RenameTopic(long topicId, string name);

        /// <summary>
        /// Takes a topic-member id, not a topic id, and returns the resulting TopicMember.
        /// </summary>
        Task<TopicMember> ChangeMemberRole(long topicMemberId, bool setAsOwner);
        Task<Topic> UpdateSummary(long topicId,string summary);
        void OnTopicMemberRemovedFromTopic(long groupId, long topicId);
    }
}
