/*
 * Forwards topic operations (listing, creating, editing, membership, roles and logo images) to the
 * topic data source, mapping the app's role flags onto UserRole. OnTopicMemberRemovedFromTopic is
 * the one method with its own logic. It purges the removed topic from the topic cache and the
 * saved group history. When that topic is the one on screen, it also picks a place to send the
 * user.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using static WelvaDex.App.Caching.Factory;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.Core;
using WelvaDex.Core.History;
using WelvaDex.Core.Utils;
using WelvaDex.Data.Models;
using Xamarin.Forms;
using WelvaDex.App.Caching.Interfaces;
using WelvaDex.App.Messaging.Group;
using WelvaDex.App.Messaging.Timeline;

using WelvaDex.App.Views.Group;
using IGroupService = WelvaDex.Data.Source.IGroupService;
using ITopicService = WelvaDex.Data.Source.ITopicService;
using IGroupUserService = WelvaDex.Data.Source.IGroupUserService;


namespace WelvaDex.App.Services
{
	public class TopicService : ServiceBase<ITopicService>, Interfaces.ITopicService
	{
		#region ITopicService Methods
		public async Task<IEnumerable<TopicWithFirstOwner>> GetGroupTopics(long groupId)
		{
			return await service.GetGroupTopics(groupId).ConfigureAwait(false);
		}

		public async Task<IEnumerable<TopicWithFirstOwner>> GetAllGroupTopics(long groupId)
		{
			return await service.GetAllGroupTopics(groupId).ConfigureAwait(false);
		}

		public async Task<IEnumerable<TopicWithFirstOwner>> GetTopicsForRole(long groupId, TopicRoleKind forRole)
		{
			// Only TopicRoleKind.owner maps to UserRole.owner; every other value becomes
			// UserRole.none.
			return await service.GetTopicsForRole(groupId, forRole == TopicRoleKind.owner ? UserRole.owner : UserRole.none);
		}

		public async Task<Topic> GetTopic(long topicId)
		{
			return await service.GetTopic(topicId).ConfigureAwait(false);
		}

		public async Task<Topic> CreateTopic(long groupId, string name, bool isClosed)
		{
			return await service.CreateTopic(groupId, name, isClosed).ConfigureAwait(false);
		}

		public async Task<Topic> EditTopic(long topicId, string summary, bool isLocked)
		{
			return await service.EditTopic(topicId,summary, isLocked).ConfigureAwait(false) ;
		}

		public async Task<bool> InviteUserOnTopic(long topicId, IEnumerable<string> emailsToInvite, bool asOwner)
		{
			return await service.InviteUserOnTopic(topicId, emailsToInvite, asOwner).ConfigureAwait(false);
		}

		public async Task DeleteTopicMember(long topicMemberId)
		{
			await service.RemoveUserFromTopic(topicMemberId).ConfigureAwait(false);
		}

		public async Task SetPrivate(long topicId, bool locked)
		{
			await service.LockTopic(topicId,locked);
		}


		public async Task RemoveImage(long topicId)
		{
			// Id 0 is skipped with no server call, as in PutImage.
			if (topicId == 0)
				return;

			await service.RemoveLogo(topicId).ConfigureAwait(false);
		}
		public async Task Join(long topicId)
		{
			await service.Join(topicId).ConfigureAwait(false);
		}

		public async Task Leave(long topicId)
		{
			await service.Leave(topicId).ConfigureAwait(false);
		}

		public async Task PutImage(long topicId, Stream fileStream, string filePath)
		{
			// Passes null progress and completion callbacks.
			await PutImage(topicId, fileStream, filePath, null, null).ConfigureAwait(false);
		}

		public async Task PutImage(long topicId, Stream fileStream, string filePath, Action<double> onProgress, Action<bool> onComplete)
		{
			if (topicId == 0)
				return;

			await service.PostLogoFile(topicId, fileStream, filePath, onProgress, onComplete).ConfigureAwait(false);
		}
		#region Topic CRUD methods

		public async Task<Topic> RenameTopic(long topicId, string name)
		{
			return await service.RenameTopic(topicId, name).ConfigureAwait(false);
		}

		public async Task<TopicMember> ChangeMemberRole(long topicMemberId, bool setAsOwner)
		{
			return await service.ChangeUserRole(topicMemberId, (setAsOwner ? UserRole.owner : UserRole.none));
		}

		public async Task<Topic> UpdateSummary(long topicId, string summary)
		{
			return await service.UpdateSummary(topicId,summary);
		}

		public void OnTopicMemberRemovedFromTopic(long groupId, long topicId)
		{
			Caching.Factory.TopicCacheService.EmptyTopic(topicId);
			Caching.Factory.TopicCacheService.EmptyTopicDetails(topicId);
			Caching.Factory.TopicCacheService.RemoveTopicFromLists(groupId, topicId);
			var history = Core.Application.Current.LastRun.GroupHistory;
			// The topic is removed before the redirect search, so it can never be chosen as a
			// target. The edited history is then assigned back to LastRun and Save is called.
			history.FirstOrDefault(gh => gh.GroupId == groupId)?.RemoveTopic(topicId);
			Core.Application.Current.LastRun.GroupHistory = history;
			Core.Application.Current.LastRun.Save();

			// A redirect is needed only when the removed topic is the session's current group and
			// topic; otherwise the cache and history cleanup is all that happens.
			if (Session.Current.Group.Id != groupId || Session.Current.Topic.Id != topicId)
				return;

			long redirectGroupId = groupId;
			// The fallback is the most recently accessed remaining topic of the same group, or 0
			// when the group has no history entry or no topics left.
			long topic = Core.Application.Current.LastRun.GroupHistory.FirstOrDefault(gh => gh.GroupId == groupId)
				?.Topics.OrderByDescending(t => t.LastAccess).FirstOrDefault()?.TopicId ?? 0;

			// Example: removing topic 9 from group 5, whose history holds only topic 9, gives 0
			// here. The most recently accessed other group, say 3 with latest topic 11, then
			// becomes the target. Had group 5 also held topic 7, the redirect would be group 5,
			// topic 7.
			if (topic == 0)
			{
				GroupCacheService.EmptyGroupDetails(groupId);
				redirectGroupId = Core.Application.Current.LastRun.GroupHistory
					.Where(gh => gh.GroupId != groupId)
					.OrderByDescending(gh => gh.LastAccess).FirstOrDefault()?.GroupId ?? 0;

				topic = Core.Application.Current.LastRun.GroupHistory.FirstOrDefault(gh => gh.GroupId == redirectGroupId )
					?.Topics.OrderByDescending(t => t.LastAccess).FirstOrDefault()?.TopicId ?? 0;
			}

			// With no usable group or topic, the cached user groups are cleared and the main page
			// is replaced by the group selector, set not to open topic details after a group is
			// chosen.
			if (redirectGroupId == 0 || topic == 0)
			{
				GroupCacheService.EmptyUserGroups();

				Xamarin.Forms.Application.Current.SetMainPage(
					new GroupSelectorPage(new OpenGroupSelectorOptions
					{
						OpenTopicDetailsAfterChangeGroup = false
					}
				));
			}
			else
			{
				MessagingServiceFactory.Current.SendMessage(
					"timeline.changeGroupAndTopic",
					new ChangeGroupAndTopicMessage
					{
						GroupId = redirectGroupId,
						TopicId = topic,
						Context = ChangeGroupAndTopicMessage.GroupSelectionContext.afterUserDeletedFromTopic
					});
			}
		}
		#endregion

		#endregion
	}
}
