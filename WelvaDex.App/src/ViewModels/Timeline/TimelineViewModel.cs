/*
 * Drives the timeline screen of one topic. It loads the topic, from the cache unless a load is
 * forced, and its newest page of entries into Elements, then keeps that list current from
 * websocket events and in-app messages. GotoTopic is the entry point for every topic change: it
 * drops the handlers of the old topic, stops any voice session, registers the handlers again and
 * reloads the content. currentTopicId is the shared state that decides whether a fetched page or
 * topic still belongs on screen. Other flags track joining, refreshing, opening details and
 * typing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using WelvaDex.App.Caching.Interfaces;
using WelvaDex.App.Messaging.Timeline;
using WelvaDex.App.Popups;
using WelvaDex.App.Popups.Group;
using WelvaDex.App.Services;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.App.ViewModels.Topic;
using WelvaDex.App.Views.Chat;
using WelvaDex.App.Views.Menu;
using WelvaDex.App.Views.Timeline;
using WelvaDex.App.Views.Topic;
using WelvaDex.Core;
using WelvaDex.Core.Extensions;
using WelvaDex.Core.InternalWebsockets.Messages.In.TopicMember;
using WelvaDex.Core.InternalWebsockets.Messages.In.Topic;
using WelvaDex.Core.InternalWebsockets.Messages.In.Users;
using WelvaDex.Core.InternalWebsockets.Services;
using WelvaDex.Core.Translate;
using WelvaDex.Core.Utils;
using WelvaDex.Core.Utils.Device;
using WelvaDex.Data.Models;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace WelvaDex.App.ViewModels.Timeline
{
	public class TimelineViewModel : TalklineableViewModel
	{
		/// <summary>
		/// Id of the topic shown, taken from the session at construction and in GotoTopic. Zero
		/// means no topic, and GetPageRemotly then shows an error and returns null.
		/// </summary>
		private long currentTopicId;
		/// <summary>
		/// UTC time set by GetPageRemotly just before the first page is fetched. LoadNextPage
		/// passes it with each page number, so older pages are requested relative to that first
		/// load.
		/// </summary>
		private DateTime loadDate;
		private string title = "LOADING".InternationalizeString();
		private TopicViewModel topic;
		/// <summary>
		/// Set to true when DisplayContent starts. It is cleared 250 ms after a connected-users
		/// update, or at once when BrodcastCurrentTopic finds the user is not a member.
		/// </summary>
		private bool isConnectingWebsockets;
		private bool isInitializing = true;
		private string message;
		private bool hasNotifications;
		private bool isRefreshing;
		private string connectedUsers = "TOPIC_ONLY_ONE".InternationalizeString(Area.topic);
		private bool isMember;
		/// <summary>
		/// Set only after DisplayContent's 250 ms delay, to the opposite of IsMember, so the join
		/// band appears once loading has finished.
		/// </summary>
		private bool showJoinBand;
		/// <summary>
		/// Set true while JoinAction runs; JoinCommand cannot execute while it is set.
		/// </summary>
		private bool joining;
		private ICommand joinCommand;
		private ICommand refreshCommand;
		/// <summary>
		/// Set true while OpenTopicDetailsAction runs; both details commands cannot execute while
		/// it is set.
		/// </summary>
		private bool openingDetails;
		private ICommand topicDetailsCommand;
		private ICommand topicDetailsClickCommand;
		private ICommand focusCommand;
		private ICommand blurCommand;

		public TimelineTemplateSelector TemplateSelector { get; set; } = new TimelineTemplateSelector();

		/// <summary>
		/// One-shot request: GotoTopic clears it before opening the details, so only the first load
		/// after it is set opens them.
		/// </summary>
		public bool OpenTopicDetailsOnStartup { get; set; }
		public TopicViewModel Topic
		{
			get { return topic; }
			set { SetProperty(ref topic, value); }
		}
		public bool IsConnectingWebsockets
		{
			get { return isConnectingWebsockets; }
			set
			{
				SetProperty(ref isConnectingWebsockets, value);
			}
		}
		public string Message
		{
			get { return message; }
			// Typed text brings back the typing state (the main button posts), also after a post ended it.
			set { SetProperty(ref message, value, () => { if (!string.IsNullOrEmpty(value)) IsTypingMessage = true; }); }
		}
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }
		public bool HasNotifications
		{
			get { return hasNotifications; }
			set { SetProperty(ref hasNotifications, value); }
		}
		public bool IsInitializing
		{
			get { return isInitializing; }
			set
			{
				SetProperty(ref isInitializing, value);
			}
		}
		public bool IsRefreshing
		{
			get { return isRefreshing; }
			set { SetProperty(ref isRefreshing, value); }
		}
		public string ConnectedUsers
		{
			get { return connectedUsers; }
			set { SetProperty(ref connectedUsers, value); }
		}
		public bool IsMember
		{
			get { return isMember; }
			set { SetProperty(ref isMember, value); }
		}
		public bool ShowJoinBand
		{
			get { return showJoinBand; }
			set { SetProperty(ref showJoinBand, value); }
		}

		/// <summary>
		/// The can-execute conditions read joining, IsRefreshing and openingDetails. JoinAction,
		/// RefreshAction and OpenTopicDetailsAction set these flags for as long as they run.
		/// </summary>
		public ICommand JoinCommand => ReturnCommand(ref joinCommand, async () => await JoinAction(currentTopicId), () => !joining);
		public ICommand RefreshCommand => ReturnCommand(ref refreshCommand, async () => await RefreshAction(), () => !IsRefreshing);
		/// <summary>
		/// The command parameter is passed on as directInvitation, while the click variant below
		/// always passes false.
		/// </summary>
		public ICommand TopicDetailsCommand => ReturnCommand<bool>(ref topicDetailsCommand, async (directInvitation) => await OpenTopicDetailsAction(directInvitation), (directInvitation) => !openingDetails);
		public ICommand TopicDetailsClickCommand => ReturnCommand(ref topicDetailsClickCommand, async () => await OpenTopicDetailsAction(false), () => !openingDetails);
		public ICommand OnFocusCommand => ReturnCommand<FocusEventArgs>(ref focusCommand, OnFocusAction);
		public ICommand OnBlurCommand => ReturnCommand<FocusEventArgs>(ref blurCommand, OnBlurAction);

		private void OnFocusAction(FocusEventArgs evt)
		{
			// A focus event carries IsFocused true, so focusing the entry switches to the typing
			// layout.
			IsTypingMessage = evt.IsFocused;
		}
		private void OnBlurAction(FocusEventArgs evt)
		{
			// The typing state is only released on blur when the box is empty (or never written in) or
			// still holds the placeholder text, so a half-written message keeps the typing layout.
			if (Message == null || Message.Length == 0 || Message.Equals("WRITE_SOMETHING".InternationalizeString(Area.timeline)))
			{
				// A blur event carries IsFocused false, so this line clears the typing state.
				IsTypingMessage = evt.IsFocused;
			}
		}
		/// <summary>
		/// Builds the comma-separated header of connected users. The current user appears as a
		/// localized label instead of a name. When nobody other than the current user is listed,
		/// the "only one" text is shown instead. For example, the current user plus Ann Lee gives
		/// "&lt;label&gt;, Ann Lee".
		/// </summary>
		private void UpdateConnectedUsersList(GetActiveGroupUsersInTopic response)
		{
			try
			{
				if (!response.ActiveGroupUsers.Any(x => x.Id != Session.Current.GroupUser.Id))
				{
					ConnectedUsers = "TOPIC_ONLY_ONE".InternationalizeString(Area.topic);
					return;
				}

				string s = string.Join(", ", response.ActiveGroupUsers.Distinct().Select(u => u.Id == Session.Current.GroupUser.Id ? "CURRENT_UPPER_TOPIC_HEADER".InternationalizeString(Area.timeline) : u.FirstName + " " + u.LastName));
				ConnectedUsers = s;
			}
			finally
			{
				// Runs in every case, even if building the list throws: the connecting indicator
				// is cleared on a continuation 250 ms later.
				Task.Delay(250).ContinueWith(t => IsConnectingWebsockets = false);
			}
		}

        public TimelineViewModel()
		{
			// Falls back to 0 when there is no session or no topic yet.
			currentTopicId = Session.Current?.Topic?.Id ?? 0;
		}

		/// <summary>
		/// Registers the in-app message handlers. UnInitMessageService names the same keys, and
		/// GotoTopic calls it before this method on every topic change.
		/// </summary>
		private void InitMessageService()
		{
			MessagingServiceFactory.Current.Subscribe<MessageViewModel>("timeline.postNewMessage", (svc, model) => InsertMessage(model));
			// Forces a fresh fetch that skips the topic cache.
			MessagingServiceFactory.Current.Subscribe("timeline.reload", async (svc) => await DisplayContent(currentTopicId, true));
			// Deletes the message on the server, then removes it from the list. If the message is
			// not in the list, the whole timeline is reloaded instead. When the removed message
			// was the last one dated that day, the header for that day is removed too.
			MessagingServiceFactory.Current.Subscribe<long>("timeline.removeMessage", async (svc, messageId) =>
			{
				var timelineService = Factory.Instantiate<ITimelineService>();
				await timelineService.DeleteMessage(messageId);
				TimelineEntryViewModel message = Elements.FirstOrDefault(x => x is MessageViewModel && (x as MessageViewModel).MessageId == messageId);
				if (message == null)
				{   // refetch liste entière
					MessagingServiceFactory.Current.SendMessage("timeline.reload");
					return;
				}
				DateTime dateOfMessage = message.Timestamp.Date;
				Elements.Remove(message);
				if (Elements.Count(x => x is MessageViewModel && x.Timestamp.Date == dateOfMessage) > 0) return;

				var groupHeader = Elements.FirstOrDefault(x => x is GroupHeaderViewModel && x.Timestamp.Date == dateOfMessage);
				if (groupHeader != null)
				{
					Elements.Remove(groupHeader);
				}
			});
			MessagingServiceFactory.Current.Subscribe("leftMenu.notificationDot.refresh", svc =>
			{
				HasNotifications = !(Caching.Factory.NotificationService.IsAllNotificationsRead());
			});
			// Switches group and topic behind a SpeedSwitchPopup. A second request that arrives
			// while that popup is open is ignored. Any voice session is stopped before the switch.
			// A group or topic object is loaded by id when only the id is given.
			MessagingServiceFactory.Current.Subscribe<ChangeGroupAndTopicMessage>("timeline.changeGroupAndTopic", async (svc, msg) =>
			{
				if (PopupNavigation.Instance.PopupStack.Any(p => p is SpeedSwitchPopup))
					return;

				await CurrentNavigation.PushPopupOnMainThreadAsync(new SpeedSwitchPopup());
				bool hasError = false;
				try
				{
					if (Session.Current.TranscriptionClient.IsWorking || GroupVoiceInteractionFactory.Instance.IsConnected())
					{
						GroupVoiceInteractionFactory.Instance?.LeftCurrentRoom();
						GroupVoiceInteractionFactory.Instance?.CloseConnection();
						Session.Current.TranscriptionClient.Stop();
					}
					if (msg.Group == null)
					{
						if (msg.GroupId == 0)
						{   // groupe passé en paramètre non trouvé. Et groupId non affecté par une autre méthode
							// A return inside the try still runs the finally, which pops only the
							// switch popup because hasError is set.
							hasError = true;
							ShowError("NO_ACCESS".InternationalizeString(Area.none));
							return;
						}

						msg.Group = await Factory.Instantiate<IGroupService>().GetGroup(msg.GroupId);
					}
					if (msg.Topic == null)
					{
						if (msg.TopicId == 0)
						{// si topicId pas affecté, on prend le premier topic ouvert du groupe
							// Without a target topic, the first topic of the group whose State is
							// none and that is not locked is chosen. If there is none, the id
							// stays 0 and the error branch below applies.
							msg.TopicId = msg.Group.Topics.FirstOrDefault(x => x.State == TopicState.none && x.Locked == false)?.Id ?? 0;
						}
						if (msg.TopicId == 0)
						{   // aucune topic trouvé pour ce groupe
							hasError = true;
							ShowError("NO_ACCESS".InternationalizeString(Area.none));
							RefreshCommand.Execute(null);
							return;
						}

						msg.Topic = await Factory.Instantiate<ITopicService>().GetTopic(msg.TopicId);
					}

					if (msg.Context == ChangeGroupAndTopicMessage.GroupSelectionContext.switchFromSelector)
					{
						// Coming from the selector, the top modal is closed. This pop is scheduled
						// on the main thread and is not awaited here.
						ThreadManagerFactory.ExecuteOnMainThread(async () =>
						{
							if (CurrentNavigation.ModalStack.Count > 0)
							{
								await CurrentNavigation.PopModalAsync();
							}
						});
					}

					// The session is switched before GotoTopic, because GotoTopic reads the new
					// topic id from the session.
					Session.Current.SwitchToGroup(msg.Group, msg.Topic, await Factory.Instantiate<IGroupService>().GetCurrentGroupUser(msg.Group.Id));
					await GotoTopic();

					svc.SendMessage("leftMenu.reload");
					if (msg.OpenTopicDetailsAfter)
					{
						// The details open as a direct invitation only when the switch came from
						// the selector.
						await OpenTopicDetailsAction(msg.Context == ChangeGroupAndTopicMessage.GroupSelectionContext.switchFromSelector);
					}
				}
				finally
				{
					if (hasError)
					{
						await CurrentNavigation.PopPopupOnMainThreadAsync();
					}
					else
					{
						// After a successful switch, an open modal is closed unless the topic
						// details are about to be shown. All popups, including the switch popup,
						// are cleared last.
						if (CurrentNavigation.ModalStack.Any() && !msg.OpenTopicDetailsAfter)
						{
							ThreadManagerFactory.ExecuteOnMainThread(async () =>
							{
								await CurrentNavigation.PopModalAsync();
							});
						}

						await CurrentNavigation.PopAllPopupOnMainThreadAsync();
					}
				}
			});
			MessagingServiceFactory.Current.Subscribe(
				"leftMenu.inviteInCurrentTopic",
				async svc => await OpenTopicDetailsAction(true)
			);
			// Sets the session topic to the target, rebuilds the timeline through GotoTopic, then
			// asks the left menu to reload its topics. When requested, the details then open as a
			// direct invitation.
			MessagingServiceFactory.Current.Subscribe<ChangeTopicMessageArguments>("timeline.changeTopic", async (svc, args) =>
			{
				svc.SendMessage("leftMenu.hide");
				Session.Current.SetTopic(await Factory.Instantiate<ITopicService>().GetTopic(args.TargetTopicId));
				await GotoTopic();
				svc.SendMessage("leftMenu.reloadTopics");
				if (args.OpenDetailsAfter) await OpenTopicDetailsAction(true);
			});
			// Clears the current topic, then inserts a ChatroomPage below the first page of the
			// left menu's navigation stack. PopToRootAsync then removes every page above it, which
			// leaves the chatroom as the only page.
			MessagingServiceFactory.Current.Subscribe<GroupUser>("chatroom.moveToDiscussion", async (svc, groupUser) =>
			{
				await UserSevice.ResetCurrentTopicAsync();
				svc.SendMessage("leftMenu.hide");
				var leftMenu = (Xamarin.Forms.Application.Current.MainPage as LeftMenuMasterDetailPage).CurrentNavigation;
				leftMenu.Navigation.InsertPageBefore(new ChatroomPage(groupUser), leftMenu.Navigation.NavigationStack[0]);
				await leftMenu.Navigation.PopToRootAsync();
			});
		}
		private void UnInitMessageService()
		{
			MessagingServiceFactory.Current.Unsubscribe<GroupUser>("chatroom.moveToDiscussion");
			MessagingServiceFactory.Current.Unsubscribe<MessageViewModel>("timeline.postNewMessage");
			MessagingServiceFactory.Current.Unsubscribe("timeline.reload", "leftMenu.inviteInCurrentTopic", "leftMenu.notificationDot.refresh");
			MessagingServiceFactory.Current.Unsubscribe<long>("timeline.removeMessage");
			MessagingServiceFactory.Current.Unsubscribe<ChangeGroupAndTopicMessage>("timeline.changeGroupAndTopic");
			MessagingServiceFactory.Current.Unsubscribe<ChangeTopicMessageArguments>("timeline.changeTopic");
		}

		/// <summary>
		/// Handlers are registered with this as owner; UnInitWebsocketEvents removes each one by
		/// type and owner.
		/// </summary>
		private void InitWebsocketEvents()
        {
            Core.Session.Current.InternalWebsocketClient.On<NotifyTopicMemberRemoved>(this, req =>
            {
                // Events for another group or topic are ignored.
                if(req.GroupId != Core.Session.Current.Group.Id || req.TopicId != Core.Session.Current.Topic.Id)
                    return;
                
                if(IsMicrophoneEnabled)
                    StopTalklineAction();
                
                // Every open modal is closed before the removal popup is shown, so the popup ends
                // up over the main page.
                while(Core.Application.Current.AppInstance.MainPage.Navigation.ModalStack.Any())
                {
                    Core.Application.Current.AppInstance.MainPage.Navigation.PopModalAsync();
                }
                
                CurrentNavigation.PushPopupOnMainThreadAsync(new UpperRemovedFromTopicPopup());
            });
            
			Core.Session.Current.InternalWebsocketClient.On<GetActiveGroupUsersInTopic>(this, UpdateConnectedUsersList);
			Core.Session.Current.InternalWebsocketClient.On<TopicUppersChange>(this, async response =>
			{
				await UserSevice.GetUppersInCurrentTopic();
			});
			Core.Session.Current.InternalWebsocketClient.On<MessageInTopic>(this, response =>
			{
				// Picture messages are passed with null text. The entry goes through
				// InsertMessage, the same path used for the user's own posts.
				InsertMessage(MessageViewModel.FromData(
					response.MessageId,
					response.AuthorTopicMemberId,
					response.IsPicture ? null : response.Message,
					response.AuthorFirstName,
					response.AuthorLastName,
					response.IsPicture
				));
			});
			Core.Session.Current.InternalWebsocketClient.On<DeletedMessageInTopic>(this, response =>
			{
				// A message deleted by someone else is only marked as deleted and stays in the
				// list, unlike the timeline.removeMessage path, which removes it.
				if (!(Elements.FirstOrDefault(x => x is MessageViewModel && (x as MessageViewModel).MessageId == response.MessageId) is MessageViewModel message))
					return;
				message.setDeletedByOwner();
			});
			Core.Session.Current.InternalWebsocketClient.On<EditedMessageInTopic>(this, async response =>
			{
				if (!(Elements.FirstOrDefault(x => x is MessageViewModel && (x as MessageViewModel).MessageId == response.MessageId) is MessageViewModel message))
					return;
				// The loader stays visible while the message view model reloads its content.
				message.setBackgroundLoader(true);
				await message.InitViewModel();
			});
		}
		private void UnInitWebsocketEvents()
		{
			Core.Session.Current.InternalWebsocketClient.Off<NotifyTopicMemberRemoved>(this);
			Core.Session.Current.InternalWebsocketClient.Off<GetActiveGroupUsersInTopic>(this);
			Core.Session.Current.InternalWebsocketClient.Off<TopicUppersChange>(this);
			Core.Session.Current.InternalWebsocketClient.Off<MessageInTopic>(this);
			Core.Session.Current.InternalWebsocketClient.Off<DeletedMessageInTopic>(this);
			Core.Session.Current.InternalWebsocketClient.Off<EditedMessageInTopic>(this);
		}

		/// <summary>
		/// Marks every cached notification of the current topic as read. The service is not called
		/// when the topic has none.
		/// </summary>
		public async Task RefreshNotificationsAsync()
		{
			var relatedNotificationIdsForTopic = Caching.Factory.NotificationService.GetNotificationIdsForTopicId(Core.Session.Current.Topic.Id).ToList();
			if (relatedNotificationIdsForTopic.Any())
			{
				await Factory.NotificationService.SetNotificationsReadAsync(relatedNotificationIdsForTopic);
			}
		}

		public override async Task InitViewModel()
		{
			await GotoTopic();
		}
		/// <summary>
		/// Order matters: the old handlers are removed before currentTopicId changes, voice is
		/// stopped, and the handlers are registered again before the content loads. Events are
		/// therefore handled for the new topic only.
		/// </summary>
		public async Task GotoTopic()
		{
			UnInitWebsocketEvents();
			UnInitMessageService();
			currentTopicId = Core.Session.Current.Topic.Id;

			if (Session.Current.TranscriptionClient.IsWorking || GroupVoiceInteractionFactory.Instance.IsConnected())
			{
				GroupVoiceInteractionFactory.Instance?.LeftCurrentRoom();
				GroupVoiceInteractionFactory.Instance?.CloseConnection();
				Session.Current.TranscriptionClient.Stop();
				// Tells listeners that the talkline ended because of the topic change.
				MessagingServiceFactory.Current.SendMessage("talkline.stopped");
			}

			InitWebsocketEvents();
			InitMessageService();

			await DisplayContent(currentTopicId);

			if (OpenTopicDetailsOnStartup)
			{
				OpenTopicDetailsOnStartup = false;
				await OpenTopicDetailsAction(true);
			}
		}
		/// <summary>
		/// For a member, announces this topic as the user's current one and fetches its uppers. For
		/// a non-member, clears the current topic and the connecting indicator.
		/// </summary>
		public async Task BrodcastCurrentTopic()
		{
			if (IsMember)
			{
				await UserSevice.SetCurrentTopicAsync(currentTopicId);
				await UserSevice.GetUppersInCurrentTopic();
			}
			else
			{
				IsConnectingWebsockets = false;
				await UserSevice.ResetCurrentTopicAsync();
			}
		}
		/// <summary>
		/// Resets every displayed value first, so a failed load leaves the loading state and an
		/// empty list. The page is then fetched, and the newest page and membership are shown only
		/// if the topic is still current. Any exception shows a connection error.
		/// </summary>
		internal async override Task DisplayContent(long id, bool force)
        {
            IsConnectingWebsockets = true;
            IsInitializing = true;
            Title = "LOADING".InternationalizeString();
            ConnectedUsers = string.Empty;
            Elements = null;
            IsMember = false;
            ShowJoinBand = false;
            HasNotifications = !(Caching.Factory.NotificationService.IsAllNotificationsRead());
			try
			{
				var pageContent = await GetPageRemotly(id, force);
				// A page of a topic that is no longer the current one (a reload overtaken by a topic
				// change) is not shown.
				if (id != currentTopicId) return;
				Title = pageContent?.Title;
				// A null page gives page number 0; no existing elements are passed for a first
				// page.
				Elements = TimelineEntryViewModel.FromTimelinePage(pageContent?.Page, pageContent?.PageNumber ?? 0, null);
				IsMember = pageContent?.IsSuscriber ?? false;
				await BrodcastCurrentTopic();
            }
			catch (Exception)
			{
				ShowError("UNABLE_CONNECT_TOPIC".InternationalizeString(Area.topic), "ERROR_OCCURED".InternationalizeString());
			}
			finally
            {
                // Even after an early return or an error, loading ends 250 ms later and the join
                // band is set from IsMember.
                await Task.Delay(250).ContinueWith(t =>
                {
                    IsInitializing = false;
                    ShowJoinBand = !IsMember;
                });
            }
        }
		public void LoadNextPage(int pageNumber)
		{
			// Runs on the main thread. It fetches the older page, drops the next-page placeholder
			// entries and appends the new entries, built with the current list as context. Union
			// also drops entries that compare equal under their default equality.
			ThreadManagerFactory.ExecuteOnMainThread(async () => {
				var currentPage = await GetPreviousPage(currentTopicId, loadDate, pageNumber);
				Elements = Elements.Where(b => b.GetType() != typeof(NextPageTimelineEntryViewModel))
					.Union(TimelineEntryViewModel.FromTimelinePage(currentPage.Page, currentPage.PageNumber, Elements))
					.ToObservableCollection();
			});
		}

		private async Task<TimelinePageViewModel> GetPreviousPage(long topicId, DateTime startDate, int pageNumber)
        {
            var timelinePage = await Factory.Instantiate<ITimelineService>().GetPreviousPage(topicId, startDate.ToUniversalTime(), pageNumber);
            return new TimelinePageViewModel { Page = timelinePage, PageNumber = pageNumber };
        }
		/// <summary>
		/// Uses the cached topic unless force is set; a forced or missing topic is fetched and
		/// written back to the cache. Topic is replaced only while topicId is still the current
		/// one. The newest page is requested as of now. IsSuscriber is true when any upper's
		/// KeeperToken equals the session user's Sub.
		/// </summary>
		private async Task<TimelinePageViewModel> GetPageRemotly(long topicId, bool force)
        {
            if (topicId == 0)
            {
                ShowError("NO_TOPIC_FOR_USER".InternationalizeString(Area.topic), "NO_TOPIC_FOR_USER_DESC".InternationalizeString(Area.topic));
                return await Task.FromResult<TimelinePageViewModel>(null);
            }

            ITopicCacheService cacheService = Caching.Factory.Instantiate<ITopicCacheService>();

            WelvaDex.Data.Models.Topic topic = null;
            loadDate = DateTime.Now.ToUniversalTime();
            if (!force)
            {
                topic = cacheService.GetTopic(topicId);
            }

            if (topic == null || force)
            {
                topic = await Factory.Instantiate<ITopicService>().GetTopic(topicId);
                cacheService.SaveTopic(topicId, topic);
            }

            if (topic == null)
            {
                ShowError("UNABLE_CONNECT_TOPIC".InternationalizeString(Area.topic), "TOPIC_NOT_FOUND".InternationalizeString(Area.topic));
                return await Task.FromResult<TimelinePageViewModel>(null);
            }

			if (topicId == currentTopicId) Topic = TopicViewModel.FromResponse(topic);

			var page = await Factory.Instantiate<ITimelineService>().Get(topicId, DateTime.Now.ToUniversalTime());
			return new TimelinePageViewModel { Title = topic.Name, Page = page, IsSuscriber = topic.Uppers.Any(x => x.GroupUser.Upper.KeeperToken == Core.Application.Current.Session.User.Sub), PageNumber = 0 };
        }

		/// <summary>
		/// Returns at once for members. Otherwise it joins on the server, clears the cached topic
		/// details so they are fetched again, reloads the menu topics and starts a forced refresh.
		/// It then announces the topic and logs a join event.
		/// </summary>
		private async Task JoinAction(long topicId)
		{
			if (IsMember)
				return;

			joining = true;
			try
			{
				await Factory.Instantiate<ITopicService>().Join(topicId);
				Caching.Factory.Instantiate<ITopicCacheService>().EmptyTopicDetails(topicId);
				MessagingServiceFactory.Current.SendMessage("leftMenu.reloadTopics");
				RefreshCommand.Execute(null);
				await BrodcastCurrentTopic();

				InsightsEvents(Core.Insights.ApplicationInsightsEvents.topicJoin, new Dictionary<string, string>()
				{
					{ "groupId", Core.Application.Current.Session.Group.Id.ToString() },
					{ "topicId", topicId.ToString() },
				});
			}
			finally
			{
				joining = false;
			}
		}
		/// <summary>
		/// Reloads with force, so cache is bypassed; IsRefreshing is cleared in the finally even if
		/// loading throws.
		/// </summary>
		internal async Task RefreshAction()
		{
			IsRefreshing = true;
			try
			{
				await DisplayContent(currentTopicId, true);
			}
			finally
			{
				IsRefreshing = false;
			}
		}
		/// <summary>
		/// Shows the busy indicator, pushes the TopicDetails modal for the current topic, and hides
		/// the indicator once the push completes.
		/// </summary>
		private async Task OpenTopicDetailsAction(bool directInvitation)
		{
			await ShowBusy();

			openingDetails = true;
			try
			{
				var topicDetails = new TopicDetails(currentTopicId, directInvitation);
				await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalOnMainThreadAsync(topicDetails);
				await HideBusy();
			}
			finally
			{
				openingDetails = false;
			}
		}
        /// <summary>
        /// Blank or whitespace-only text is not posted. A successful post is sent as
        /// timeline.postNewMessage, which inserts it into this timeline. The text and typing state
        /// are cleared in the finally even when posting fails. Setting an empty Message does not
        /// turn the typing state back on.
        /// </summary>
        internal override async Task PostMessageAction()
        {
            if (string.IsNullOrWhiteSpace(Message))
                return;

            performMainAction = true;

            try
            {
                var message = await Factory.Instantiate<ITimelineService>().PostInCurrentTopic(Message);

                InsightsEvents(Core.Insights.ApplicationInsightsEvents.postMessage, new Dictionary<string, string>()
				{
					{ "groupId", Core.Application.Current.Session.Group?.Id.ToString() ?? "Unknown" },
					{ "topicId", Core.Application.Current.Session.Topic?.Id.ToString() ?? "Unknown" },
				});
                
                MessagingServiceFactory.Current.SendMessage("timeline.postNewMessage", MessageViewModel.FromData(message.Id, Core.Application.Current.Session.GroupUser.Id, message.Content, Core.Application.Current.Session.GroupUser.FirstName, Core.Application.Current.Session.GroupUser.LastName, message.Attachment != null));
            }
            finally
            {
                Message = string.Empty;
                IsTypingMessage = false;
                performMainAction = false;
            }
        }
    }
}
