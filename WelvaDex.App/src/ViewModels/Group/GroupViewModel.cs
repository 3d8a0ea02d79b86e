/*
 * Builds a group entry for the group selector from a Data.Models.Group, combining the model with
 * the current session, stored notifications and the last-run group history. InitializeFromModel
 * fills display text, ownership, unread state and access statistics, and FromDataModel wraps it
 * and accepts a null model. Selecting the entry runs Command, which does one of three things: it
 * closes the selector, opens group creation, or loads the group and a topic and switches the
 * session to them while a switch popup is shown. The launching flag is shared between that action
 * and the command's can-execute predicate, which reports false while a switch is running.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using WelvaDex.App.Caching.Interfaces;
using WelvaDex.App.Popups.Group;
using static WelvaDex.App.Services.Factory;
using WelvaDex.App.Views.Menu;
using WelvaDex.Core;
using WelvaDex.Core.Extensions;
using WelvaDex.Core.Translate;
using WelvaDex.Core.Utils;
using WelvaDex.Core.Utils.Device;
using WelvaDex.Data.Models;

namespace WelvaDex.App.ViewModels.Group
{
	public class GroupViewModel : SimplifiedGroupViewModel, IInitializableFromModel<Data.Models.Group>
	{
		/// <summary>
		/// Visit count and last visit for this group, read from the last-run history. They are 0
		/// and DateTime.MinValue when the group has no history entry.
		/// </summary>
		internal long accessCount { get; private set; }
		internal DateTime lastAccessDate { get; private set; } = DateTime.MinValue;

		private bool _isCurrentGroup;

		public bool IsCurrentGroup
		{
			get => _isCurrentGroup;
			set => SetProperty(ref _isCurrentGroup, value);
		}

		private bool _isAddButton;

		public bool IsAddButton
		{
			get => _isAddButton;
			set => SetProperty(ref _isAddButton, value);
		}

		private string _description;

		public string Description
		{
			get => _description;
			set => SetProperty(ref _description, value);
		}

		public string _owner;

		public string Owner
		{
			get => _owner;
			set => SetProperty(ref _owner, value);
		}

		private bool _isCurrentUserOwner;

		public bool IsCurrentUserOwner
		{
			get => _isCurrentUserOwner;
			set => SetProperty(ref _isCurrentUserOwner, value);
		}

		private bool hasUnreadNotification;

		public bool HasUnreadNotification
		{
			get => hasUnreadNotification;
			set => SetProperty(ref hasUnreadNotification, value);
		}

		public GroupViewModel()
		{
			IsCurrentGroup = false;
		}

		public void InitializeFromModel(Data.Models.Group response)
		{
			base.InitializeFromModel(response);

			var owner = response.Uppers.FirstOrDefault(x => x.Role == GroupRoleKind.owner && !x.Deleted);

			// A session with no group yields id 0, so it matches no real group id here.
			IsCurrentGroup = (Core.Application.Current.Session.Group?.Id ?? 0) == response.Id;
			// With 3 uppers the upper part reads "3 Uppers", and with 1 it reads "1 Upper".
			Description = $"{response.Topics.Count()} Topic{(response.TopicsCount > 1 ? "s" : "")} | {response.Uppers.Count()} Upper{(response.Uppers.Count() > 1 ? "s" : "")}";

			// Owner and IsCurrentUserOwner keep their previous values when no undeleted owner
			// exists. Ownership is matched by comparing the upper's KeeperToken with the session
			// user's Sub.
			if (owner != null)
			{
				UserViewModel userVm = new UserViewModel();
				userVm.InitializeFromModel(owner);
				Owner = userVm.DisplayName;
				IsCurrentUserOwner = response.Uppers.Any(x => x.Role == GroupRoleKind.owner && !x.Deleted && x.Upper?.KeeperToken == Core.Application.Current.Session.User.Sub);
			}

			INotificationService notifService = Caching.Factory.Instantiate<INotificationService>();
			// True only if some unread notification refers to this group's Id. A null notification
			// list counts as none.
			HasUnreadNotification = notifService.GetNotifications()?.Any(n => n.Read == false && n.GetNotificationData()?.GroupId == Id) ?? false;

			accessCount = Core.Application.Current.LastRun.GroupHistory.FirstOrDefault(x => x.GroupId == response.Id)?.AccessCount ?? 0;
			lastAccessDate = Core.Application.Current.LastRun.GroupHistory.FirstOrDefault(x => x.GroupId == response.Id)?.LastAccess ?? DateTime.MinValue;
		}

		public static GroupViewModel FromDataModel(Data.Models.Group group)
		{
			GroupViewModel groupVm = new GroupViewModel();
			// A null group gives a view model with default values.
			if (group != null)
			{
				groupVm.InitializeFromModel(group);
			}
			return groupVm;
		}

		private bool launching;
		private ICommand cmd = null;
		/// <summary>
		/// The can-execute predicate reads launching, which is true while SelectCommandAction is
		/// switching groups.
		/// </summary>
		public ICommand Command => ReturnCommand(ref cmd, async () => await SelectCommandAction(), () => !launching);
		async Task SelectCommandAction()
		{
			// Selecting the group already in use only closes the selector. This returns before
			// launching is set, so the finally block does not run.
			if (IsCurrentGroup)
			{
				CloseCommand.Execute(null);
				return;
			}

			launching = true;
			try
			{
				// The add entry opens group creation and returns. The finally block leaves that
				// popup open because IsAddButton is true, whereas the switch popup pushed below is
				// popped there even when an error occurs.
				if (IsAddButton)
				{
					await CurrentNavigation.PushPopupOnMainThreadAsync(new GroupCreationPopup());
					return;
				}
				else
				{
					await CurrentNavigation.PushPopupOnMainThreadAsync(new SpeedSwitchPopup());
				}

				Data.Models.Group group = await GroupService.GetGroup(Id);
				if (group == null)
				{
					ShowError("NO_ACCESS".InternationalizeString(Area.autherror));
					return;
				}

				long topicId = 0;
				// Prefers the topic last accessed in this group's history. Otherwise it falls back
				// to the first topic in state none that the user is a member of. An id of 0 means
				// no topic was found, which is reported as no access.
				if (Core.Application.Current.LastRun.GroupHistory.Any(x => x.GroupId == group.Id))
				{
					topicId = Core.Application.Current.LastRun.GroupHistory.FirstOrDefault(x => x.GroupId == group.Id)?.Topics?.OrderByDescending(t => t.LastAccess)?.FirstOrDefault()?.TopicId ?? 0;
				}

				if (topicId == 0)
				{
					topicId = group.Topics.FirstOrDefault(x => x.State == TopicState.none && x.IsMemberOf)?.Id ?? 0;
				}

				if (topicId == 0)
				{
					ShowError("NO_ACCESS".InternationalizeString(Area.autherror));
					return;
				}

				// Topic and current group user are fetched before SwitchToGroup, so a failing
				// fetch leaves the session on its previous group.
				Session session = Session.Current;
				var groupDetail = group;
				var topic = await TopicService.GetTopic(topicId);
				var groupUser = await GroupService.GetCurrentGroupUser(group.Id);
				session.SwitchToGroup(groupDetail, topic, groupUser);

				// When the master-detail page is already shown, this clears any modal, lets the
				// current timeline page open the new topic and asks the left menu to reload.
				// Otherwise the master-detail page is displayed on the main thread.
				if (Xamarin.Forms.Application.Current.MainPage is LeftMenuMasterDetailPage)
				{
					LeftMenuMasterDetailPage masterDetailPage = Xamarin.Forms.Application.Current.MainPage as LeftMenuMasterDetailPage;
					var page = masterDetailPage.CurrentNavigation.CurrentPage as Views.ViewModelBasePage<ViewModels.Timeline.TimelineViewModel>;
					if (masterDetailPage.Navigation.ModalStack.Any())
						await masterDetailPage.Navigation.PopModalAsync();

					await page.ViewModel.GotoTopic();
					MessagingServiceFactory.Current.SendMessage("leftMenu.reload");
				}
				else
				{
					ThreadManagerFactory.ExecuteOnMainThread(() =>
					{
						LeftMenuMasterDetailPage.Display(false);
					});
				}
			}
			catch (Exception ex)
			{
				// Errors anywhere in the switch show a three-second message and are passed on
				// tagged with the selector kind.
				ShowError("SERVER_ERROR".InternationalizeString(), "ERROR_OCCURED".InternationalizeString(), TimeSpan.FromSeconds(3));
				Core.Application.Current.PropagateException(ex, new System.Collections.Generic.Dictionary<string, string>
				{
					{ "Kind", "OnSelectGroupFromGroupSelector" }
				});
			}
			finally
			{
				if (!IsAddButton)
				{
					await CurrentNavigation.PopPopupOnMainThreadAsync();
				}
				launching = false;
			}
		}

		private ICommand closeCommand = null;
		/// <summary>
		/// Closes the selector modal on the main thread.
		/// </summary>
		public ICommand CloseCommand => ReturnCommand(ref closeCommand, () =>
		{
			ThreadManagerFactory.ExecuteOnMainThread(async () => await CurrentNavigation.PopModalAsync());
		});
	}
}
