/*
 * Backs the topic detail screen. It loads a Topic model from the cache or the topic service and
 * maps it into bindable properties and two lists of editable user rows. It also exposes commands
 * for membership, roles, the picture, the name, the summary and privacy. Most actions call the
 * service and then run InitializeView with force set, which refetches the topic, overwrites the
 * cached details and remaps everything through InitializeFromModel. Busy flags such as joining,
 * leaving and removing feed the commands' can-execute lambdas. Leaving clears caches, then picks
 * another topic or falls back to the group selector, and sends messages so the menu and timeline
 * reload.
 */
using WelvaDex.App.Messaging.Group;
using WelvaDex.App.Messaging.Topic;
using WelvaDex.App.Messaging.Timeline;
using WelvaDex.App.Popups;
using WelvaDex.App.Popups.System;
using WelvaDex.App.ViewModels.Popups;
using WelvaDex.App.ViewModels.Topic;
using WelvaDex.App.Views.Group;
using WelvaDex.App.Views.Invitation;
using WelvaDex.Core;
using WelvaDex.Core.Extensions;
using WelvaDex.Core.Insights;
using WelvaDex.Core.InternalWebsockets.Services;
using WelvaDex.Core.Translate;
using WelvaDex.Core.Utils;
using WelvaDex.Data.Models;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using CacheFactory = WelvaDex.App.Caching.Factory;
using ServiceFactory = WelvaDex.App.Services.Factory;
using ITopicService = WelvaDex.App.Services.Interfaces.ITopicService;

namespace WelvaDex.App.ViewModels.Topic
{
    public class TopicDetailViewModel :
        ViewModelBase,
        IInitializableFromModel<Data.Models.Topic>
    {
        /// <summary>
        /// Replaced by the model's Id on every InitializeFromModel, and every later service call
        /// and reload uses it.
        /// </summary>
        long id;
        /// <summary>
        /// When true, the first model load opens the member invitation page.
        /// </summary>
        bool isDirectInvitation;

        #region public

        public TopicDetailViewModel(long id, bool directInvitation)
        {
            this.id = id;
            isDirectInvitation = directInvitation;
        }

        long groupId;

        public long GroupId
        {
            get => groupId;
            set => SetProperty(ref groupId, value);
        }

        string title = StringExtensions.InternationalizeString("LOADING");
        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        string summary;
        public string Summary
        {
            get => summary;
            // HideSummary depends on Summary, so the change action raises HideSummary as well.
            set => SetProperty(ref summary, value, changeAction: () => OnPropertyChanged(nameof(HideSummary)));
        }

        bool isClosed;
        public bool IsClosed
        {
            get => isClosed;
            set => SetProperty(ref isClosed, value);
        }

        ObservableCollection<UserViewModel> leaders = new ObservableCollection<UserViewModel>();
        public ObservableCollection<UserViewModel> Leaders
        {
            get => leaders;
            // TotalUpper is raised here when a new collection is assigned, which
            // InitializeFromModel does on every load.
            set => SetProperty(ref leaders, value, changeAction: () 
                => base.OnPropertyChanged(nameof(TotalUpper)));
        }

        ObservableCollection<UserViewModel> members = new ObservableCollection<UserViewModel>();
        public ObservableCollection<UserViewModel> Members
        {
            get => members;
            set => SetProperty(ref members, value, changeAction: () 
                => base.OnPropertyChanged(nameof(TotalUpper)));
        }


        /// <summary>
        /// Counts owners and users together, e.g. 2 leaders and 5 members give 7.
        /// </summary>
        public int TotalUpper => Members.Count() + Leaders.Count();

        bool canJoinTopic;
        public bool CanJoinTopic
        {
            get => canJoinTopic;
            set => SetProperty(ref canJoinTopic, value);
        }

        bool canLeaveTopic;
        public bool CanLeaveTopic
        {
            get => canLeaveTopic;
            set => SetProperty(ref canLeaveTopic, value);
        }

        AvatarViewModel logo;
        public AvatarViewModel Logo
        {
            get => logo;
            set => SetProperty(ref logo, value);
        }

        bool isOwner;
        public bool IsOwner
        {
            get => isOwner;
            // HideSummary also depends on IsOwner, so it is raised here too.
            set => SetProperty(ref isOwner, value, changeAction: () => OnPropertyChanged(nameof(HideSummary)));
        }

        DateTime creationDate;
        public DateTime CreationDate
        {
            get => creationDate;
            set => SetProperty(ref creationDate, value);
        }

        bool privatising;
        public bool IsPrivatising
        {
            get => privatising;
            set => SetProperty(ref privatising, value);
        }

        public bool IsMember { get => isMember; set =>  SetProperty(ref isMember, value); }

        /// <summary>
        /// Always false for owners. For others it is true when Summary is null, empty or
        /// whitespace, e.g. a non-owner with "  " gets true.
        /// </summary>
        public bool HideSummary => 
            !IsOwner && String.IsNullOrWhiteSpace(Summary);

        bool canDeleteLogo;
        public bool CanDeleteLogo
        {
            get => canDeleteLogo;
            set => SetProperty(ref canDeleteLogo, value);
        }

        #region commands

        bool isRefreshing;
        public bool IsRefreshing
        {
            get => isRefreshing;
            set => SetProperty(ref isRefreshing, value);
        }

        ICommand refreshCommand;
        /// <summary>
        /// Disabled while IsRefreshing, which RefreshAction sets for the length of the forced
        /// reload.
        /// </summary>
        public ICommand RefreshCommand => ReturnCommand(ref refreshCommand, async () => await RefreshAction(), () => !IsRefreshing);


        bool uploading;
        ICommand uploadPhotoCommand;
        public ICommand UploadPhotoCommand
            => ReturnCommand(ref uploadPhotoCommand, () => uploadPhotoAction(), () => !uploading);

        bool removing;
        ICommand removePhotoCommand;
        public ICommand RemovePhotoCommand
            => ReturnCommand(ref removePhotoCommand, async () => await removePhotoAction(), () => !removing);

        ICommand addUpperCommand;
        /// <summary>
        /// Both invite commands open the invitation page for this topic id: this one with the
        /// member role, the next with the owner role.
        /// </summary>
        public ICommand AddUpperCommand => ReturnCommand(ref addUpperCommand,
            () => inviteAction(Invitations.InviteAs.member));

        ICommand addOwnerCommand;
        public ICommand AddOwnerCommand => ReturnCommand(ref addOwnerCommand,
            () => inviteAction(Invitations.InviteAs.owner));

        bool joining;
        ICommand joinTopicCommand;
        public ICommand JoinTopicCommand => ReturnCommand(ref joinTopicCommand, 
            async () => await joinTopicAction(), () => !joining);

        bool leaving;
        ICommand leaveTopicCommand;
        public ICommand LeaveTopicCommand => ReturnCommand(ref leaveTopicCommand, 
            async () => await leaveTopicAction(), () => !leaving);

        ICommand togglePrivateCommand;
        /// <summary>
        /// Disabled while IsPrivatising; togglePrivateAction also returns at once for non-owners.
        /// </summary>
        public ICommand TogglePrivateCommand => ReturnCommand(ref togglePrivateCommand, 
            async () => await togglePrivateAction(), () => !IsPrivatising);

        bool editing;
        ICommand editNameCommand;
        public ICommand EditNameCommand => ReturnCommand(ref editNameCommand,
            () => editTopicNameAction(), () => !editing);

        bool closing;
        ICommand closeCommand;
        public ICommand CloseCommand 
            => ReturnCommand(ref closeCommand, 
                            () => CloseAction(),
                            () => !closing);


        ICommand updateSummaryCommand;
        /// <summary>
        /// Stays true until the first model is mapped.
        /// </summary>
        private bool isMember = true;

        public ICommand UpdateSummaryCommand => ReturnCommand(ref updateSummaryCommand, 
            async () => await saveSummaryAction());

        #endregion
        #endregion

        /// <summary>
        /// Uses the cached details for id when they exist, otherwise fetches them.
        /// </summary>
        public override async Task InitViewModel()
        {
            await InitializeView(id);
        }

        #region IInitializableFromModel implementation

        public void InitializeFromModel(Data.Models.Topic response)
        {
            id = response.Id;
            Title = response.Name;
            Summary = response.Summary;
            IsClosed = response.Locked;
            // Converted to local time for display.
            CreationDate = response.CreationDate.ToLocalTime();

            // Both flags compare each entry's KeeperToken with the signed-in user's Sub and skip
            // entries marked Deleted. They must be set before the lists below, because the row
            // lambdas read IsOwner.
            this.IsMember = response.Uppers.Any(x => x.GroupUser.Upper.KeeperToken == Core.Application.Current.Session.User.Sub && !x.GroupUser.Deleted);
            this.IsOwner = response.Owners.Any(x => x.GroupUser.Upper.KeeperToken == Core.Application.Current.Session.User.Sub && !x.GroupUser.Deleted);

            GroupId = response.GroupId;
            // An owner may remove any owner row except their own. They may demote owners only
            // while more than one owner exists, e.g. 1 owner gives CanBecomeMember false and 2
            // give true. The callbacks capture the topic-member entry's Id, not the user's.
            Leaders = response.Owners.Select(o =>
            {
                var vm = new EditableUserViewModel();
                vm.InitializeFromModel(o.GroupUser);
                vm.IsDeletable = IsOwner && o.GroupUser.Upper.KeeperToken != Core.Application.Current.Session.User.Sub;
                vm.DeleteAction = async () => await DeleteMember(vm.DisplayName, o.Id);
                vm.CanBecomeMember = IsOwner && response.Owners.Count() > 1;
                vm.BecomeMemberAction = async () => await BecomeMemberAction(o.Id);
                return vm;
            }).ToObservableCollection<UserViewModel>();

            // Owners may remove any member row other than their own and may promote every member.
            Members = response.Users.Select(u =>
            {
                var vm = new EditableUserViewModel();
                vm.InitializeFromModel(u.GroupUser);
                vm.IsDeletable = IsOwner && u.GroupUser.Upper.KeeperToken != Core.Application.Current.Session.User.Sub;
                vm.DeleteAction = async () => await DeleteMember(vm.DisplayName, u.Id);
                vm.CanBecomeOwner = IsOwner;
                vm.BecomeOwnerAction = async () => await BecomeOwnerAction(u.Id);
                return vm;
            }).ToObservableCollection<UserViewModel>();

            // Non-members may join and members may leave, but a sole owner may not leave. An owner
            // with an Owners count of 1 gets false, with 2 gets true, and a member who is not an
            // owner gets true.
            CanJoinTopic = !IsMember;
            CanLeaveTopic = !CanJoinTopic;

            if (CanLeaveTopic)
                CanLeaveTopic &= (!IsOwner || response.Owners.Count() > 1);

            // True only for an owner, and only when the topic has a picture.
            CanDeleteLogo = response.Picture != null && IsOwner;

            // Built after Title is set, so the avatar's display name is the topic name.
            Logo = new AvatarViewModel
            {
                DisplayName = Title,
                Picture = MediaViewModel.FromResponse(response.Picture)
            };

            // The flag is cleared before the command runs, so later reloads do not reopen the
            // invite page, including the reload run after an invitation.
            if (isDirectInvitation)
            {
                isDirectInvitation = false;
                AddUpperCommand.Execute(null);
            }
        }
        #endregion

        #region private actions

        void CloseAction()
        {
            closing = true;

            try
            {
                Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalOnMainThreadAsync();
            }
            finally
            {
                closing = false;
            }
        }

        /// <summary>
        /// Drops the cached details and sends the bound Summary to the service. It then forces a
        /// reload so the view shows what the service returns.
        /// </summary>
        async Task saveSummaryAction()
        {
            CacheFactory.Instantiate<WelvaDex.App.Caching.Interfaces.ITopicCacheService>().EmptyTopicDetails(id);
            await ServiceFactory.Instantiate<ITopicService>().UpdateSummary(id, Summary);
            await InitializeView(id, true);
        }

        /// <summary>
        /// Passing false to ChangeMemberRole demotes the entry; BecomeOwnerAction passes true. The
        /// insights event is tagged with the session's current topic and group ids. The refresh
        /// goes through RefreshAction, so IsRefreshing is shown meanwhile.
        /// </summary>
        async Task BecomeMemberAction(long topicMemberId)
        {
            await ServiceFactory.Instantiate<ITopicService>().ChangeMemberRole(topicMemberId, false);
            InsightsEvents(ApplicationInsightsEvents.topicMemberUnpromoteAdmin, new System.Collections.Generic.Dictionary<string, string>
            {
                { "topicId", Session.Current.Topic.Id.ToString() },
                { "groupId", Session.Current.Group.Id.ToString() }
            });

            await RefreshAction();
        }

        async Task BecomeOwnerAction(long topicMemberId)
        {
            await ServiceFactory.Instantiate<ITopicService>().ChangeMemberRole(topicMemberId, true);
            InsightsEvents(ApplicationInsightsEvents.topicMemberPromoteAdmin, new System.Collections.Generic.Dictionary<string, string>
            {
                { "topicId", Session.Current.Topic.Id.ToString() },
                { "groupId", Session.Current.Group.Id.ToString() }
            });
            await RefreshAction();
        }

        /// <summary>
        /// Asks for confirmation with the display name in the message. Only the translated
        /// I_AM_SURE button proceeds; cancelling returns. The reload in finally also runs when the
        /// delete throws, and the exception then still propagates.
        /// </summary>
        async Task DeleteMember(string displayName, long userId)
        {
            var iAmSure = "I_AM_SURE".InternationalizeString();

            if (await Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet(string.Format("TOPIC_REMOVE_VALIDATION".InternationalizeString(Area.topic), displayName), "CANCEL".InternationalizeString(), iAmSure) != iAmSure)
                return;

            try
            {
                await ServiceFactory.Instantiate<ITopicService>().DeleteTopicMember(userId);
            }
            finally
            {
                await InitializeView(id, true);
            }
        }

        /// <summary>
        /// Without force the cache is tried first. With force, or when the cache returns null, the
        /// topic is fetched and the cache is overwritten, e.g. force false with a cache hit makes
        /// no service call. Either way the model is mapped through InitializeFromModel.
        /// </summary>
        async Task InitializeView(long topicId, bool force = false)
        {
            Data.Models.Topic response = null;
            if (!force)
                response = CacheFactory.TopicCacheService.GetTopicDetails(topicId);

            if (response == null || force)
            {
                response = await GetRemoteTopic(topicId);
                CacheFactory.TopicCacheService.SaveTopicDetails(topicId, response);
            }

            InitializeFromModel(response);
        }

        async Task<Data.Models.Topic> GetRemoteTopic(long topicId)
        {
            return await ServiceFactory.Instantiate<ITopicService>().GetTopic(topicId);
        }

        /// <summary>
        /// IsRefreshing is cleared in finally so that a failed fetch does not leave RefreshCommand
        /// disabled.
        /// </summary>
        async Task RefreshAction()
        {
            IsRefreshing = true;
            try
            {
                await InitializeView(id, true);
            }
            finally
            {
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// Opens the picture selector. Its callback runs when the upload completes and ignores
        /// failure. On success it sends topic.pictureChange with this id and forces a reload.
        /// </summary>
        void uploadPhotoAction()
        {
            uploading = true;
            try
            {
                CurrentNavigation.PushPopupOnMainThreadAsync(new PictureSelectorPopup(new TopicSelectorPopupViewModel(async (success) =>
                {
                    if (!success)
                        return;

                    MessagingServiceFactory.Current.SendMessage("topic.pictureChange", new TopicImageChangedArguments
                    {
                        TopicId = id
                    });
                    await InitializeView(id, true);
                })));
            }
            finally
            {
                uploading = false;
            }
        }

        /// <summary>
        /// Asks the service to remove the image, then sends the same message and runs the same
        /// forced reload as a successful upload. While it runs, removing disables
        /// RemovePhotoCommand.
        /// </summary>
        async Task removePhotoAction()
        {
            removing = true;
            try
            {
                await ServiceFactory.Instantiate<ITopicService>().RemoveImage(id);
                MessagingServiceFactory.Current.SendMessage("topic.pictureChange", new TopicImageChangedArguments
                {
                    TopicId = id
                });
                await InitializeView(id, true);
            }
            finally
            {
                removing = false;
            }
        }

        /// <summary>
        /// After confirmation it shows a busy popup and pops the modal page before calling Leave.
        /// When Leave succeeds, the busy popup is popped in FinalizeTopicLeaveAsync's finally.
        /// </summary>
        async Task leaveTopicAction()
        {
            leaving = true;

            try
            {
                var iAmSure = "I_AM_SURE".InternationalizeString();

                if (await Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet(string.Format("REALLY_LEAVE_TOPIC".InternationalizeString(Area.topic), Title), "CANCEL".InternationalizeString(), iAmSure) != iAmSure)
                    return;

                await CurrentNavigation.PushPopupOnMainThreadAsync(new BusyPopup("LEAVING_TOPIC".InternationalizeString(Area.topic)));
                await Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync();
                try
                {
                    await ServiceFactory.Instantiate<ITopicService>().Leave(id);
                }
                catch
                {
                    // A failed leave pops the busy popup before the error goes on.
                    await CurrentNavigation.PopPopupOnMainThreadAsync();
                    throw;
                }
                // Clears this topic's topic, details and timeline cache keys before a replacement
                // topic is chosen.
                Core.Caching.Empty($"topic{id}", $"topicDetails{id}", $"timeline{id}");
                InsightsEvents(ApplicationInsightsEvents.topicLeave, new System.Collections.Generic.Dictionary<string, string>
                {
                    { "groupId", Core.Application.Current.Session.Group.Id.ToString() },
                    { "topicId", Core.Application.Current.Session.Topic.Id.ToString()}
                });

                await FinalizeTopicLeaveAsync();
            }
            finally
            {
                leaving = false;
            }
        }

        /// <summary>
        /// Empties the cached topic, its details, the group's topic list, the group details and the
        /// user's groups, then resets the current topic before a replacement is chosen.
        /// </summary>
        async Task FinalizeTopicLeaveAsync()
        {


            try
            {

                var topicCacheService = CacheFactory.TopicCacheService;
                topicCacheService.EmptyTopic(id);
                topicCacheService.EmptyTopicDetails(id);
                topicCacheService.EmptyTopics(GroupId);
                CacheFactory.GroupCacheService.EmptyGroupDetails(GroupId);
                CacheFactory.GroupCacheService.EmptyUserGroups();


                await UserSevice.ResetCurrentTopicAsync();

                // Sorts the group's topics by Name descending and takes the first whose Id differs
                // from the one just left. With no other topic the null Id becomes 0. E.g. with
                // topics "B" (left) and "A", A is picked; with only "B", the result is 0.
                var firstTopic = (await Data.Source.Factory.Instantiate<Data.Source.ITopicService>().GetGroupTopics(GroupId)).OrderByDescending(
                    b => b.Name
                ).FirstOrDefault(b => b.Id != id)?.Id ?? 0;

                // With no topic left to open, it stops transcription and the voice connection and
                // clears the group cache. It then resets the session's group and topic and
                // replaces the main page with the group selector.
                if (firstTopic == 0)
                {
                    Session.Current.TranscriptionClient?.Stop();

                    GroupVoiceInteractionFactory.Instance?.CloseConnection();

                    CacheFactory.GroupCacheService.Clear();

                    Core.Session.Current.ResetGroupAndTopic();
                    Xamarin.Forms.Application.Current.SetMainPage(new NavigationPage(new GroupSelectorPage(new OpenGroupSelectorOptions
                    {
                        OpenTopicDetailsAfterChangeGroup = false,
                        ShowAddDialogOnStartup = false
                    })));
                    return;
                }
                // Otherwise the menu reloads and the timeline switches to the chosen topic.
                MessagingServiceFactory.Current.SendMessage("leftMenu.reloadTopics");
                MessagingServiceFactory.Current.SendMessage("timeline.changeTopic", new ChangeTopicMessageArguments
                {
                    TargetTopicId = firstTopic
                });

            }
            finally
            {
                // Pops the busy popup pushed in leaveTopicAction on every path, including the
                // early return above.
                await CurrentNavigation.PopPopupOnMainThreadAsync();
            }
        }

        /// <summary>
        /// Joins, forces a reload, logs the event, then asks the timeline and menu to reload.
        /// joining disables JoinTopicCommand meanwhile.
        /// </summary>
        private async Task joinTopicAction()
        {
            joining = true;
            try
            {
                await ServiceFactory.Instantiate<ITopicService>().Join(id);
                await InitializeView(id, true);
                InsightsEvents(ApplicationInsightsEvents.topicJoin, new System.Collections.Generic.Dictionary<string, string>
                {
                    { "groupId", Core.Application.Current.Session.Group.Id.ToString() },
                    { "topicId", Core.Application.Current.Session.Topic.Id.ToString()}
                });
                MessagingServiceFactory.Current.SendMessages("timeline.reload", "leftMenu.reloadTopics");
            }
            finally
            {
                joining = false;
            }
        }

        /// <summary>
        /// Sends the inverse of IsClosed, e.g. an open topic (IsClosed false) sends true. It then
        /// reloads so that IsClosed shows the service's state.
        /// </summary>
        async Task togglePrivateAction()
        {
            if (!IsOwner)
                return;
            IsPrivatising = true;

            try
            {
                await ServiceFactory.Instantiate<ITopicService>().SetPrivate(id, !IsClosed);
                await InitializeView(id, true);
                MessagingServiceFactory.Current.SendMessages("timeline.reload", "leftMenu.reloadTopics");
            }
            finally
            {
                IsPrivatising = false;
            }
        }

        /// <summary>
        /// The page's AfterInvite callback forces a reload, so new users appear in the lists.
        /// </summary>
        public void inviteAction(Invitations.InviteAs role)
        {
            Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalOnMainThreadAsync(new TopicInvitePage(new Invitations.InvitationContext(id)
            {
                Role = role,
                AfterInvite = async () => await InitializeView(id, true)
            }
            ));
        }
        #endregion

        /// <summary>
        /// Passes the current Title to the prompt and caps input at 50 characters; the entered name
        /// goes to onValidNewTopicNameAction.
        /// </summary>
        void editTopicNameAction()
        {
            editing = true;
            try
            {
                var prompt = new PromptPopup("EDIT_TOPIC_NAME_TITLE".InternationalizeString(Area.topic),
                            "EDIT_TOPIC_NAME_MSG".InternationalizeString(Area.topic),
                            "EDIT".InternationalizeString(), async (topicName) => await onValidNewTopicNameAction(topicName),
                            Title);

                prompt.SetMaxLength(50);
                CurrentNavigation.PushPopupOnMainThreadAsync(prompt);
            }
            finally
            {
                editing = false;
            }
        }

        /// <summary>
        /// Stores the renamed topic in the session, tells the menu and timeline to reload, then
        /// reloads this screen.
        /// </summary>
        async Task onValidNewTopicNameAction(string newName)
        {
            var newTopic = await ServiceFactory.Instantiate<ITopicService>().RenameTopic(id, newName);
            Core.Application.Current.Session.SetTopic(newTopic);

            MessagingServiceFactory.Current.SendMessages("leftMenu.reloadTopics", "timeline.reload");
            await InitializeView(id, true);
        }
    }
}
