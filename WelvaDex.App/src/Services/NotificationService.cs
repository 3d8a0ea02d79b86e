/*
 * Keeps the local notification cache and the on-screen notification list in step with server
 * calls, and turns a notification's data into navigation and refresh messages. Mutating methods
 * first await the data source, then apply the same change to the cache, then broadcast
 * notification.refresh.list. If the server call throws, the cache and list are left untouched. The
 * data source and cache come from ServiceBase, and routing relies on Session.Current holding the
 * current group and topic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static WelvaDex.App.Caching.Factory;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.Core;
using WelvaDex.Core.Utils;
using WelvaDex.Core.Utils.Notifications;
using WelvaDex.Core.Utils.Notifications.Data;
using WelvaDex.Data.Models;
using Xamarin.Forms;

using WelvaDex.App.Caching.Interfaces;
using WelvaDex.App.Messaging.Group;
using WelvaDex.App.Messaging.Timeline;

using WelvaDex.App.Views.Group;
using Application = WelvaDex.Core.Application;
using IGroupService = WelvaDex.Data.Source.IGroupService;
using INotificationService = WelvaDex.Data.Source.INotificationService;
using ITopicService = WelvaDex.Data.Source.ITopicService;

namespace WelvaDex.App.Services
{
	public class NotificationService : ServiceBase<INotificationService, Caching.Interfaces.INotificationService>, Interfaces.INotificationService
	{
		#region Private Methods

		/// <summary>
		/// Tells listeners of notification.refresh.list to reload; the message carries no payload.
		/// </summary>
		private void RefreshUserList() => MessagingServiceFactory.Current.SendMessage("notification.refresh.list");

		#endregion

		#region INotificationService methods

		public async Task DeleteNotificationAsync(long id)
		{
			await service.DeleteNotificationAsync(id).ConfigureAwait(false);
			cacheService.DeleteNotification(id);
			RefreshUserList();
		}

		public async Task DeleteAllNotificationsAsync()
		{
			await service.DeleteAllNotificationsAsync().ConfigureAwait(false);
			cacheService.EmptyNotifications();
			RefreshUserList();
		}
		

		/// <summary>
		/// The whole server list goes to SaveNotifications. The refresh broadcast fires only when
		/// refreshUserList is true.
		/// </summary>
		public async Task<IEnumerable<Notification>> GetAllNotificationsAsync(bool refreshUserList = false)
		{
			IEnumerable<Notification> result = await service.GetAllNotificationsAsync().ConfigureAwait(false);
			cacheService.SaveNotifications(result);
			if (refreshUserList)
				RefreshUserList();
			return result;
		}
		
		/// <summary>
		/// Only a non-empty result is appended to the cache and triggers a refresh, so a poll that
		/// finds nothing new sends no message.
		/// </summary>
		public async Task<IEnumerable<Notification>> GetNotificationsFromAsync(DateTime date)
		{
			var result = await service.GetNotificationsFromAsync(date).ConfigureAwait(false);
			if (result.Any())
			{
				cacheService.AddNotificationRange(result);
				RefreshUserList();
			}
			return result;
		}
		
		public async Task<bool> HasNewNotificationSinceAsync(DateTime date)
		{
			return await service.HasNewNotificationSinceAsync(date).ConfigureAwait(false);
		}

		public async Task<Notification> SetNotificationReadAsync(long id)
		{
			Notification result = await service.SetNotificationReadAsync(id).ConfigureAwait(false);
			cacheService.SetNotificationRead(id);
			RefreshUserList();
			return result;
		}

		public async Task<IEnumerable<Notification>> SetNotificationsReadAsync(IEnumerable<long> ids)
		{
			// An empty id list returns null with no server call, cache change or refresh, so
			// callers must handle a null result.
			if (!ids.Any())
				return null;
			IEnumerable<Notification> result = await service.SetNotificationsReadAsync(ids).ConfigureAwait(false);
			cacheService.SetNotificationsReadForIds(ids);
			RefreshUserList();
			return result;
		}

		public async Task SetAllReadForTopic(long topicId)
		{
			// The ids come from the cache, not the server, so notifications for the topic that
			// were never cached are not marked read here.
			IEnumerable<long> ids = cacheService.GetNotificationIdsForTopicId(topicId);
			
			if (ids.Any())
                await SetNotificationsReadAsync(ids).ConfigureAwait(false);
		}
		
		public async Task ReadAll()
		{
			await service.ReadAllAsync().ConfigureAwait(false);
			cacheService.SetAllNotificationsRead();
			RefreshUserList();
		}
		
		public void PropagateMessagesFromNotification(NotificationBase notification) => PropagateMessagesFromNotification(notification?.ExtraData?.Data);

		public void PropagateMessagesFromNotification(TalsaVexData notificationData)
		{
			if (notificationData == null)
				return;

			// A notification for the group on screen nudges the open topic, and also reloads the
			// menu's topics when a member joined. A notification for another group flags that
			// group instead and, for a new member, clears the cached user groups.
			if (notificationData.GroupId == Session.Current.Group.Id)
			{
				if (notificationData.Kind == Kind.NewGroupMember)
					MessagingServiceFactory.Current.SendMessage("leftMenu.reloadTopics");
				MessagingServiceFactory.Current.SendMessage("topic.newsInTopic", notificationData.TopicId);
			}
			else
			{
				if (notificationData.Kind == Kind.NewGroupMember)
					GroupCacheService.EmptyUserGroups();
				MessagingServiceFactory.Current.SendMessage("group.newsInGroup", notificationData.GroupId);
			}
			RefreshUserList();
		}
		
		public async Task ExecuteActionAsync(NotificationBase notification) => await ExecuteActionAsync(notification?.ExtraData?.Data);

		public async Task ExecuteActionAsync(TalsaVexData notificationData)
		{
			if (notificationData == null)
				return;

			// Every modal page is popped first so the navigation that follows happens on the main
			// page; the loop ends once the modal stack is empty.
			while (Application.Current.AppInstance.MainPage.Navigation.ModalStack.Any())
				await Application.Current.AppInstance.MainPage.Navigation.PopModalAsync();

			// A positive id is marked read, which also refreshes the list; a zero or negative id
			// has no server-side notification to mark, so only the list is refreshed.
			if (notificationData.NotificationId > 0)
				await SetNotificationReadAsync(notificationData.NotificationId);
			else
				RefreshUserList();

			// When the notification points at the group and topic already shown, marking it read
			// is all that is needed.
			if (Session.Current.Group.Id == notificationData.GroupId &&
             Session.Current.Topic.Id == notificationData.TopicId)
             	return ;

			// The target group's cached topics are dropped so the destination loads them fresh.
			Caching.Factory.Instantiate<ITopicCacheService>().EmptyTopics(notificationData.GroupId);
			MessagingServiceFactory.Current.SendMessage("leftMenu.hide");

			if (Session.Current.Group.Id == notificationData.GroupId) //We're already in the right group, only change the topic
				MessagingServiceFactory.Current.SendMessage(
					"timeline.changeTopic",
					new ChangeTopicMessageArguments
					{
						TargetTopicId = notificationData.TopicId
					});
			else
			{
				// Switching group also clears the cached user groups before the group-and-topic
				// change message is sent with the invitation context.
				Caching.Factory.Instantiate<IGroupCacheService>().EmptyUserGroups();
				
				MessagingServiceFactory.Current.SendMessage(
					"timeline.changeGroupAndTopic",
					new ChangeGroupAndTopicMessage
					{
						GroupId = notificationData.GroupId,
						Context = ChangeGroupAndTopicMessage.GroupSelectionContext.invitation,
						TopicId = notificationData.TopicId
					});
			}
		}
		#endregion
		#region INotificationService methods
		public Task<int> GetUnreadNotificationCountAsync() => service.GetUnreadNotificationCountAsync();
		#endregion
	}
}
