using WelvaDex.App.Caching;
using WelvaDex.App.Services;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.App.ViewModels.Group;
using WelvaDex.App.Views.Group;
using WelvaDex.App.Views.Menu;
using WelvaDex.App.Views.Profile;
using WelvaDex.Core;
using WelvaDex.Core.Extensions;
using WelvaDex.Core.History;
using WelvaDex.Core.Insights;
using WelvaDex.Core.Translate;
using WelvaDex.Core.Utils;
using WelvaDex.Core.Utils.Device;
using WelvaDex.Core.Utils.Notifications.Data;
using WelvaDex.Data.Api;
using WelvaDex.Data.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Linq;
using System.Windows.Input;
using WelvaDex.App.Messaging.Group;
using WelvaDex.Core.Events.Session;

namespace WelvaDex.App.ViewModels.Menu
{
    /// <summary>
    /// Root view model of the side menu: current user and group, up to two speed-access groups, the
    /// unread-elsewhere flag, and the notifications and topics carousel panels.
    /// </summary>
    public class LeftMenuViewModel : ViewModelBase
    {
        /// <summary>
        /// Carousel index into Panels; 1 selects the topic list, since notifications are added
        /// first.
        /// </summary>
        int pos = 1;
        public int Position
        {
            get => this.pos;
            // Showing the contacts panel (2) reloads its members and asks for their live statuses.
            set => SetProperty(ref this.pos, value, () => { if (value == 2) MessagingServiceFactory.Current.SendMessage("leftMenu.reloadDiscussions"); });
        }

        public MenuCarouselTemplateSelector TemplateSelector { get; private set; }

        bool hasUnreadNotificationInGroup;
        public bool HasUnreadNotificationInGroup
        {
            get => this.hasUnreadNotificationInGroup;
            set => SetProperty(ref this.hasUnreadNotificationInGroup, value);
        }

        ObservableCollection<BaseMenuViewModel> _panels;
        public ObservableCollection<BaseMenuViewModel> Panels
        {
            get => this._panels;
            set => SetProperty(ref this._panels, value);
        }

        UserViewModel currentUser;
        public UserViewModel CurrentUser
        {
            get => this.currentUser;
            set => SetProperty(ref this.currentUser, value);
        }

        GroupViewModel currentGroup;
        public GroupViewModel CurrentGroup
        {
            get => this.currentGroup;
            set => SetProperty(ref this.currentGroup, value);
        }

        SimplifiedGroupViewModel firstGroupSpeedAccess;
        public SimplifiedGroupViewModel FirstGroupSpeedAccess
        {
            get => this.firstGroupSpeedAccess;
            set => SetProperty(ref this.firstGroupSpeedAccess, value);
        }

        SimplifiedGroupViewModel secondGroupSpeedAccess;
        public SimplifiedGroupViewModel SecondGroupSpeedAccess
        {
            get => this.secondGroupSpeedAccess;
            set => SetProperty(ref this.secondGroupSpeedAccess, value);
        }



        public TopicListViewModel TopicList { get; private set; }

        public NotificationsViewModel NotificationList { get; private set; }

        public ContactsViewModel Contacts { get; private set; }

        #region commands

        ICommand userProfileCommand;
        public ICommand UserProfileCommand
        {
            get
            {
                return this.ReturnCommand(ref this.userProfileCommand, async () => await this.UserProfileAction());
            }
        }

        ICommand switchCommand;
        public ICommand GroupSwitchCommand
        {
            get
            {
                return this.ReturnCommand(ref this.switchCommand, this.GroupSwitchAction);
            }
        }

        bool openingGroupDetails = false;
        ICommand groupDetailCommand;
        public ICommand GroupDetailCommand
        {
            get
            {
                return this.
                    ReturnCommand(ref this.groupDetailCommand,
                                  async () => await this.GroupDetailsAction(),
                                  () => { return !this.openingGroupDetails; });
            }
        }

        ICommand switchToGroupCommand;
        public ICommand SwitchToGroupCommand
        {
            get
            {
                return this.ReturnCommand(ref this.switchToGroupCommand, (SimplifiedGroupViewModel group) =>
                {
                    switchGroupAction(groupId: group.Id);
                });
            }
        }

        ICommand changeCarouselPosition;
        public ICommand ChangeCarouselPosition
        {
            get
            {
                return this.ReturnCommand(ref this.changeCarouselPosition, (string p) =>
                {
                    // The command parameter comes from the view as a string and int.Parse throws
                    // on non-numeric text; the change is pushed to the main thread because it
                    // drives the carousel.
                    ThreadManagerFactory.Get()?.PerformOnMainThread(() => this.Position = int.Parse(p));
                });
            }
        }

        #endregion

        public LeftMenuViewModel()
        {
            this.TemplateSelector = new MenuCarouselTemplateSelector();

            this.Panels = new ObservableCollection<BaseMenuViewModel>();
            this.Panels.Add(this.NotificationList = new NotificationsViewModel());
            this.Panels.Add(this.TopicList = new TopicListViewModel());
            this.Panels.Add(this.Contacts = new ContactsViewModel());

            Session.Current.OnGroupUserChanged += Current_OnGroupUserChanged;
            MessagingServiceFactory.Current.Subscribe<Data.Models.Group>("group.editCurrent", (svc, group) => this.CurrentGroup = GroupViewModel.FromDataModel(group));
            MessagingServiceFactory.Current.Subscribe("leftMenu.reload", async svc => await this.InitViewModel());
            // Nothing left unread: the dots of the groups and of the topics are computed again.
            MessagingServiceFactory.Current.Subscribe("notification.push.allRead", async svc =>
            {
                await this.InitSpeedAccess();
                await this.TopicList.InitViewModel();
            });
            MessagingServiceFactory.Current.Subscribe<long>("group.newsInGroup", (svc, groupId) =>
            {
                // News from a group already shown as a speed-access shortcut does not raise the
                // flag; an id of 0 stands for an empty slot.
                if (groupId == (FirstGroupSpeedAccess?.Id ?? 0) || groupId == (SecondGroupSpeedAccess?.Id ?? 0))
                    return;

                ThreadManagerFactory.ExecuteOnMainThread(() => this.HasUnreadNotificationInGroup = true);
            });
        }

        ~LeftMenuViewModel()
        {
            Session.Current.OnGroupUserChanged -= Current_OnGroupUserChanged;
            MessagingServiceFactory.Current.Unsubscribe<Data.Models.Group>("group.editCurrent");
            MessagingServiceFactory.Current.Unsubscribe("leftMenu.reload");
            MessagingServiceFactory.Current.Unsubscribe("leftMenu.inviteInCurrentTopic");
            MessagingServiceFactory.Current.Unsubscribe<GroupUser>("chatroom.moveToDiscussion");
            MessagingServiceFactory.Current.Unsubscribe<long>("group.newsInGroup");
        }

        public override async Task InitViewModel()
        {
            this.CurrentUser = UserViewModel.FromUserInfos(Application.Current.Session?.GroupUser);
            this.CurrentGroup = GroupViewModel.FromDataModel(Application.Current.Session.Group);

            await this.NotificationList.InitViewModel();
            await this.InitSpeedAccess();
            await this.TopicList.InitViewModel();
            await this.Contacts.InitViewModel();
        }

        void Current_OnGroupUserChanged(object sender, GroupUserChangeEventArgs e)
        {
            this.CurrentUser = UserViewModel.FromUserInfos(Session.Current.GroupUser);
        }

        void switchGroupAction(long groupId)
        {
            // First throws when the history has no entry for this id, so speed-access ids must
            // come from GroupHistory.
            var groupMemory = Application.Current.LastRun.GroupHistory.First(g => g.GroupId == groupId);
            // Reopens the most recently accessed topic of that group, or topic 0 when none is
            // recorded.
            long topicId = groupMemory?.Topics.OrderByDescending(t => t.LastAccess).FirstOrDefault()?.TopicId ?? 0;

            MessagingServiceFactory.Current.SendMessage("leftMenu.hide");
            MessagingServiceFactory.Current.SendMessage("timeline.changeGroupAndTopic", new Messaging.Timeline.ChangeGroupAndTopicMessage()
            {
                GroupId = groupId,
                TopicId = topicId,
                Context = Messaging.Timeline.ChangeGroupAndTopicMessage.GroupSelectionContext.speedAccess
            });

            InsightsEvents(ApplicationInsightsEvents.speedSwitchToGroup, new System.Collections.Generic.Dictionary<string, string>()
            {
                { "groupId", Session.Current.Group.Id.ToString() }
            });
        }

        internal async Task InitSpeedAccess()
        {
            var svc = Services.Factory.GroupService;

            // An empty history is seeded with every group from the service so speed access has
            // candidates on first run.
            if (Application.Current.LastRun.GroupHistory.Count == 0)
            {
                var groups = (await svc.GetList()).Select(x => x.Id);
                Application.Current.LastRun.InitGroupHistory(groups);
            }

            // Speed Access.
            long groupId = Application.Current.Session?.Group?.Id ?? 0;

            if (groupId == 0)
                return;

            var userGroup = Caching.Factory.GroupCacheService.GetUserGroups();
            // The second OrderByDescending becomes the primary key: groups are ordered by
            // LastAccess, and the stable sort leaves AccessCount deciding only ties. The current
            // group and groups missing from the cached user groups are excluded, and at most two
            // are kept.
            var speedAccessGroupIds = Application.Current.LastRun.GroupHistory
                                                                 .OrderByDescending(x => x.AccessCount)
                                                                 .OrderByDescending(x => x.LastAccess)
                                                                 .Where(x => x.GroupId != groupId &&
                                                                             userGroup.Any(g => g.Id == x.GroupId))
                                                                 ?.Take(2)
                                                                 ?.Select(x => x.GroupId);

            // Both slots are cleared first so a group with fewer candidates does not keep
            // shortcuts from a previous group.
            this.FirstGroupSpeedAccess = null;
            this.SecondGroupSpeedAccess = null;

            if (speedAccessGroupIds != null && speedAccessGroupIds.Count() > 0)
            {
                long firstGroup = speedAccessGroupIds.FirstOrDefault();
                // Yields 0 when only one candidate exists, which the > 0 check below treats as an
                // empty slot.
                long secondGroup = speedAccessGroupIds.FirstOrDefault(b => b != firstGroup);

                if (firstGroup > 0)
                {
                    this.FirstGroupSpeedAccess = null;

                    SimplifiedGroup g = await svc.GetSimplifiedGroup(firstGroup);
                    if (g != null)
                        this.FirstGroupSpeedAccess = SimplifiedGroupViewModel.FromModel(g);
                }

                if (secondGroup > 0)
                {
                    this.SecondGroupSpeedAccess = null;

                    SimplifiedGroup g = await svc.GetSimplifiedGroup(secondGroup);
                    if (g != null)
                        this.SecondGroupSpeedAccess = SimplifiedGroupViewModel.FromModel(g);
                }
            }

            // Runs after the speed-access slots are filled because the flag excludes those groups
            // as well as the current one.
            var cache = Caching.Factory.Instantiate<Caching.Interfaces.INotificationService>();
            IEnumerable<Notification> unreads = cache.GetNotifications();
            this.HasUnreadNotificationInGroup = unreads?.Any(x =>
            {
                if (x.Read)
                    return false;

                // Notifications whose data cannot be deserialized are ignored rather than counted
                // as unread.
                var content = TalsaVexData.FromSerializedValue(x.Data);
                if (content == null)
                    return false;

                return content.GroupId != groupId && content.GroupId != (FirstGroupSpeedAccess?.Id ?? 0) && content.GroupId != (SecondGroupSpeedAccess?.Id ?? 0);
            }) == true;
        }

        void GroupSwitchAction()
        {
            MessagingServiceFactory.Current.SendMessage("leftMenu.hide");
            Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalOnMainThreadAsync(new GroupSelectorPage(new Messaging.Group.OpenGroupSelectorOptions()
            {
                CanGoBack = true
            })
            {
                Title = "SWITCH_GROUP".InternationalizeString(Area.none)
            });
        }

        async Task UserProfileAction()
        {
            // The menu is hidden after the busy indicator is shown, and HideBusy runs in finally
            // even if navigation fails.
            await ShowBusy();
            MessagingServiceFactory.Current.SendMessage("leftMenu.hide");
            try
            {
                await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalOnMainThreadAsync(new UserProfilePage());
            }
            finally
            {
                await HideBusy();
            }
        }

        async Task GroupDetailsAction()
        {
            // Disables GroupDetailCommand through its can-execute check so repeated taps do not
            // push several detail pages; reset in finally.
            this.openingGroupDetails = true;

            await ShowBusy();
            MessagingServiceFactory.Current.SendMessage("leftMenu.hide");
            try
            {
                await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalOnMainThreadAsync(new GroupDetails(new GroupDetailViewModel()));
            }
            finally
            {
                await HideBusy();
                this.openingGroupDetails = false;
            }
        }
    }
}
