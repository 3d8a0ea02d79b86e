/*
 * Profile screen view model that loads the current group user and two topic lists, one for role
 * none and one for owner, cache first with a service fallback. It then exposes tabs, refresh
 * commands, avatar upload and removal, summary saving, logout and settings. GetUserInfos and
 * GetRemoteDatas share one rule: with force false the cache is tried first, and on a miss or with
 * force true the service is called and any non-null result is saved back. Avatar changes refetch
 * the group user, update User and the cache, and broadcast "profile.groupUser.edit".
 */
using System;
using System.Windows.Input;

using Plugin.Permissions;
using System.Threading.Tasks;
using System.Linq;
using WelvaDex.Core.Translate;
using System.Collections.ObjectModel;
using WelvaDex.App.ViewModels.Topic;
using Xamarin.Forms;
using WelvaDex.Data.Models;


using WelvaDex.Core;
using static WelvaDex.Core.Push.Notification;
using WelvaDex.Core.Utils;
using WelvaDex.Core.Utils.IO;
using WelvaDex.App.Popups;

using WelvaDex.App.Services;
using WelvaDex.App.Caching.Interfaces;
using WelvaDex.App.Caching.Objects;
using WelvaDex.App.ViewModels.Popups;
using WelvaDex.App.Caching;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.Core.Extensions;

namespace WelvaDex.App.ViewModels.Profile
{
    public class UserProfileViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for CacheService, filled on first use.
        /// </summary>
        private IGroupCacheService groupCache;

        private UserViewModel user;
        private bool pushEnabled;
        private string summary;
        private uint currentTab;
        private string currentLanguage;
        private string appVersion;
        private string buildVersion;
        private bool canDeleteAvatar;
        private bool isRefreshingMembershipList;
        private bool isRefreshingOwnershipList;
        private ObservableCollection<TopicViewModel> leader;
        private ObservableCollection<TopicViewModel> member;
        private ICommand refreshMembershipListCommand;
        private ICommand refreshOwnershipListCommand;
        private ICommand logoutCommand;
        private ICommand closeCommand;
        private ICommand showProfileCommand;
        private ICommand showMemberOfCommand;
        private ICommand showLeaderOfCommand;
        private ICommand showParamsCommand;
        private bool uploading;
        private ICommand uploadPhotoCommand;
        private bool removing;
        private ICommand removePhotoCommand;
        private ICommand sendFeedbackCommand;
        private ICommand openAppSystemSettingsCommand;
        private IGroupService groupService;

        /// <summary>
        /// Lazily asks the caching factory for the group cache service and keeps it for later
        /// calls.
        /// </summary>
        private IGroupCacheService CacheService
        {
            get
            {
                if (groupCache == null)
                    groupCache = Caching.Factory.Instantiate<IGroupCacheService>();

                return groupCache;
            }
        }

        /// <summary>
        /// SetProperty is also given a callback that recomputes CanDeleteAvatar from the new user.
        /// A null user or a HasGroupAvatar that is not true gives false.
        /// </summary>
        public UserViewModel User { get => user; set => SetProperty(ref user, value, () => CanDeleteAvatar = user?.HasGroupAvatar == true); }
        public bool PushEnabled { get => pushEnabled; set => SetProperty(ref pushEnabled, value); }
        public string Summary { get => summary; set => SetProperty(ref summary, value); }
        /// <summary>
        /// The tab commands set this to 0 for profile, 1 for member-of, 2 for leader-of and 3 for
        /// settings.
        /// </summary>
        public uint CurrentTab { get => currentTab; set => SetProperty(ref currentTab, value); }
        public string CurrentLanguage { get => currentLanguage; set => SetProperty(ref currentLanguage, value); }

        public string AppVersion { get => appVersion; set => SetProperty(ref appVersion, value); }
        public string BuildVersion { get => buildVersion; set => SetProperty(ref buildVersion, value); }

        public bool CanDeleteAvatar { get => canDeleteAvatar; set => SetProperty(ref canDeleteAvatar, value); }

        public bool IsRefreshingMembershipList { get => isRefreshingMembershipList; set => SetProperty(ref isRefreshingMembershipList, value); }

        public bool IsRefreshingOwnershipList { get => isRefreshingOwnershipList; set => SetProperty(ref isRefreshingOwnershipList, value); }

        public ObservableCollection<TopicViewModel> LeaderOf { get => leader; set => SetProperty(ref leader, value); }
        public ObservableCollection<TopicViewModel> MemberOf { get => member; set => SetProperty(ref member, value); }

        /// <summary>
        /// Refresh membership list
        /// </summary>
        public ICommand RefreshMembershipListCommand => ReturnCommand(ref refreshMembershipListCommand, async () => { await refreshMembershipListAction(); });

        /// <summary>
        /// Refresh ownership list
        /// </summary>
        public ICommand RefreshOwnershipListCommand => ReturnCommand(ref refreshOwnershipListCommand, async () => { await refreshOwnershipListAction(); });

        /// <summary>
        /// Command to logout from application
        /// </summary>
        public ICommand LogoutCommand => ReturnCommand(ref logoutCommand, async () => { await Services.Factory.UserService.LogoutAsync(); });

        /// <summary>
        /// Command to close the current view
        /// </summary>
        public ICommand CloseCommand => ReturnCommand(ref closeCommand, async () => { await Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync(); });

        /// <summary>
        /// Show the profile tab
        /// </summary>
        public ICommand ShowProfileCommand => ReturnCommand(ref showProfileCommand, () => { CurrentTab = 0; });

        /// <summary>
        /// Show the member of tab
        /// </summary>
        public ICommand ShowMemberOfCommand => ReturnCommand(ref showMemberOfCommand, () => { CurrentTab = 1; });

        /// <summary>
        /// Show the leader of tab
        /// </summary>
        public ICommand ShowLeaderOfCommand => ReturnCommand(ref showLeaderOfCommand, () => { CurrentTab = 2; });

        /// <summary>
        /// Show the params tab
        /// </summary>
        public ICommand ShowParamsCommand => ReturnCommand(ref showParamsCommand, () => { CurrentTab = 3; });

        /// <summary>
        /// Command to upload photo
        /// </summary>
        public ICommand UploadPhotoCommand => ReturnCommand(ref uploadPhotoCommand, async () => await UploadPhotoAction(), () => !uploading);

        /// <summary>
        /// Command to remove photo
        /// </summary>
        public ICommand RemovePhotoCommand => ReturnCommand(ref removePhotoCommand, async () => await RemovePhotoAction(), () => !removing);

        /// <summary>
        /// Command to send a feedback
        /// </summary>
        public ICommand SendFeedBackCommand => ReturnCommand(ref sendFeedbackCommand, FeedBackAction);

        /// <summary>
        /// Command to open the global settings of the application
        /// </summary>
        public ICommand OpenAppSystemSettingsCommand => ReturnCommand(ref openAppSystemSettingsCommand, () => { CrossPermissions.Current.OpenAppSettings(); });

        /// <summary>
        /// Resolved through the services factory with the groupService field passed by reference.
        /// </summary>
        public IGroupService GroupService => Services.Factory.ReturnInstance(ref groupService);

        /// <summary>
        /// The first load uses the caches; only the refresh actions and photo removal force the
        /// services.
        /// </summary>
        public override async Task InitViewModel() { await InitializeView(false); }

        private async Task InitializeView(bool force)
        {
            AppVersion = Core.Application.Current.AppVersion;
            BuildVersion = Core.Application.Current.BuildVersion;
            // Push state and language are read each time the view initializes, not cached.
            PushEnabled = await CurrentManager.IsPushEnabledAsync();

            // If any link from the application to the session to the user, or the language itself,
            // is null, the language shows as "Undefined".
            CurrentLanguage = Core.Application.Current?.Session?.User?.Language ?? "Undefined";

            var userInfos = await GetUserInfos(force);

            // userInfos can be null when the cache is empty and the service returns nothing, so
            // these two lines only run with a result.
            if (userInfos != null)
            {
                User = UserViewModel.FromUserInfos(userInfos);
                Summary = userInfos.Summary;
            }

            // The member list (role none) loads before the owner list, one after the other. Each
            // call turns on only its own refresh indicator.
            foreach (var role in new[] { TopicRoleKind.none, TopicRoleKind.owner })
                await GetRemoteDatas(role, force);
        }

        #region Feedback Action

        private void FeedBackAction()
        {
            // The returned task is not awaited, so FeedBackAction returns as soon as the push is
            // started.
            CurrentNavigation.PushPopupOnMainThreadAsync(new FeedbackPopup());
        }

        #endregion Feedback Action

        #region Refresh to get user

        /// <summary>
        /// Method to get user liste
        /// </summary>
        private async Task<GroupUser> GetUserInfos(bool force)
        {
            // The group id comes from the current session, so a session group must exist before
            // the profile loads.
            long id = Core.Application.Current.Session.Group.Id;

            // Example: with force false and a cached user, that user is returned with no service
            // call. With force true the cache lookup is skipped.
            GroupUser userInfos = null;
            if (!force)
                userInfos = CacheService.GetCurrentGroupUser(id);

            // A fetched null is not cached, so the next non-forced call asks the service again.
            if (force || userInfos == null)
            {
                userInfos = await GroupService.GetCurrentGroupUser(id);

                if (userInfos != null)
                    CacheService.SaveCurrentGroupUser(id, userInfos);
            }

            return userInfos;
        }

        #endregion Refresh to get user

        #region Refresh to get topics

        /// <summary>
        /// Method to get topics for one role
        /// </summary>
        private async Task GetRemoteDatas(TopicRoleKind role, bool force)
        {
            // Example: for role none the membership indicator is true and the ownership one false;
            // for owner it is the reverse.
            IsRefreshingMembershipList = role == TopicRoleKind.none;
            IsRefreshingOwnershipList = role == TopicRoleKind.owner;

            try
            {
                var cacheService = Caching.Factory.Instantiate<ITopicCacheService>();
                long id = Core.Application.Current.Session.Group.Id;

                // Both a missing cache entry and an entry whose Topics is null count as a miss.
                TopicListForRoleCacheObject resultInCache = null;
                if (!force)
                    resultInCache = cacheService.GetTopicsForUserRole(id, role);

                var topics = resultInCache?.Topics;

                if (force || topics == null)
                {
                    topics = await Services.Factory.Instantiate<ITopicService>().GetTopicsForRole(Core.Application.Current.Session.Group.Id, role);

                    if (topics != null)
                        cacheService.SaveTopicsForUserRole(id, role, topics);
                }

                // Any other role, or null topics, leaves both lists unchanged.
                if (role == TopicRoleKind.owner && topics != null)
                {
                    LeaderOf = topics.ToObservableCollection(t =>
                    {
                        var item = TopicViewModel.FromDataModel(t, false);
                        // Owner topics are also marked IsMemberOf, the same as the member list.
                        item.IsMemberOf = true;

                        return item;
                    });
                }
                else if (role == TopicRoleKind.none && topics != null)
                {
                    MemberOf = topics.ToObservableCollection(t =>
                    {
                        var item = TopicViewModel.FromDataModel(t, false);
                        item.IsMemberOf = true;

                        return item;
                    });
                }
            }
            finally
            {
                // Both indicators are cleared even if a load throws, whichever role was being
                // loaded.
                IsRefreshingMembershipList = IsRefreshingOwnershipList = false;
            }
        }

        #region Refresh membership

        /// <summary>
        /// Method to refresh member list
        /// </summary>
        private async Task refreshMembershipListAction() { await GetRemoteDatas(TopicRoleKind.none, true); }

        #endregion Refresh membership

        #region Refresh ownership

        /// <summary>
        /// Method to refresh ownership list
        /// </summary>
        private async Task refreshOwnershipListAction() { await GetRemoteDatas(TopicRoleKind.owner, true); }

        #endregion Refresh ownership

        #endregion Refresh to get topics

        #region Photo

        /// <summary>
        /// Method to open the picture selector and refresh the user when the avatar is uploaded
        /// </summary>
        private async Task UploadPhotoAction()
        {
            // The flag feeds the command's can-execute check. It is cleared once the popup push
            // completes, not when the upload callback finishes.
            uploading = true;
            try
            {
                // The callback passed to the avatar popup view model receives a success flag and
                // runs the group user refresh.
                await CurrentNavigation.PushPopupOnMainThreadAsync(new PictureSelectorPopup(new UserProfileAvatarPopupViewModel(async success =>
                {
                    // A false result leaves the profile as it is.
                    if (!success) return;

                    await ShowBusy();
                    try
                    {
                        // The fresh group user comes straight from the service, bypassing the
                        // cache, then goes to the view and back into the cache.
                        var groupUser = await Services.Factory.Instantiate<IGroupService>().GetCurrentGroupUser(Core.Session.Current.Group.Id);

                        // Other listeners get the edited group user through the messaging service
                        // under this key.
                        MessagingServiceFactory.Current.SendMessage("profile.groupUser.edit", groupUser);

                        User = UserViewModel.FromUserInfos(groupUser);
                        CacheService.SaveCurrentGroupUser(Core.Application.Current.Session.Group.Id, groupUser);
                    }
                    finally
                    {
                        await HideBusy();
                    }
                })));
            }
            finally
            {
                // Runs even if pushing the popup throws, so the upload command can be used again.
                uploading = false;
            }
        }

        /// <summary>
        /// Method to remove the avatar of the user
        /// </summary>
        private async Task RemovePhotoAction()
        {
            // Blocks the remove command through its can-execute check and shows the busy indicator
            // for the whole removal.
            removing = true;
            await ShowBusy();
            try
            {
                var groupUser = await Services.Factory.Instantiate<IGroupUserService>().RemoveImage(Core.Application.Current.Session.GroupUser.Id);

                // User is rebuilt from a forced fetch that skips the cache and saves the result
                // back.
                User = UserViewModel.FromUserInfos(await GetUserInfos(true));

                // The group user broadcast is the one returned by RemoveImage, not the one just
                // fetched.
                MessagingServiceFactory.Current.SendMessage("profile.groupUser.edit", groupUser);
            }
            finally
            {
                // Both the flag and the busy indicator are reset even if the removal or the
                // refetch throws.
                removing = false;
                await HideBusy();
            }
        }

        #endregion Photo

        #region Summary

        /// <summary>
        /// Method to save the summary of the user
        /// </summary>
        internal async Task SaveSummary()
        {
            // The cached group user is cleared first, so the next non-forced GetUserInfos reads
            // the updated summary from the service.
            CacheService.EmptyCurrentGroupUser(Core.Application.Current.Session.Group.Id);

            var session = Core.Application.Current.Session;
            // Sends the current Summary property and the session's group user id.
            var groupUser = await Services.Factory.Instantiate<IGroupUserService>().UpdateGroupUserSummary(Core.Application.Current.Session.GroupUser.Id, Summary);

            // The session keeps the group user returned by the update call.
            session.SetGroupUser(groupUser);
        }

        #endregion Summary
    }
}
