using WelvaDex.App.Caching;
using WelvaDex.App.Services;
using WelvaDex.App.ViewModels.Chat;
using WelvaDex.Core;
using WelvaDex.Core.Extensions;
using WelvaDex.Core.InternalWebsockets.Messages.In.Users;
using WelvaDex.Core.InternalWebsockets.Messages.Out.Users;
using WelvaDex.Core.InternalWebsockets.Models;
using WelvaDex.Core.InternalWebsockets.Services;
using WelvaDex.Core.Utils;
using WelvaDex.Data.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace WelvaDex.App.ViewModels.Menu
{
    /// <summary>
    /// Side-menu panel that lists the current group's members, filters them by name and reorders
    /// them by live availability pushed over the internal websocket.
    /// </summary>
    public class ContactsViewModel : BaseMenuViewModel
    {
        bool isRefreshing;
        public bool IsRefreshing
        {
            get { return this.isRefreshing; }
            set { SetProperty(ref this.isRefreshing, value); }
        }

        String search;
        public String Search
        {
            get { return this.search; }
            set
            {
                // The filter always runs against savedUppers, the list from the latest load, so
                // clearing the search restores that list rather than the last filtered one.
                SetProperty(ref this.search, value, () =>
                {
                    if (String.IsNullOrWhiteSpace(search))
                    {
                        this.CanClearSearch = false;
                        this.Uppers = this.savedUppers;
                        return;
                    }

                    this.CanClearSearch = true;
                    // Matching is a case-insensitive substring test, so "an" matches both "Ana"
                    // and "Jean".
                    this.Uppers = this.savedUppers.Where(x => x.DisplayName.ToLower().Contains(value.ToLower())).ToObservableCollection();
                });
            }
        }

        bool canClearSearch;
        public bool CanClearSearch
        {
            get { return this.canClearSearch; }
            set { SetProperty(ref this.canClearSearch, value); }
        }

        ObservableCollection<UserDiscussionViewModel> savedUppers;
        ObservableCollection<UserDiscussionViewModel> uppers;
        public ObservableCollection<UserDiscussionViewModel> Uppers
        {
            get { return this.uppers; }
            set
            {
                SetProperty(ref this.uppers, value, () =>
                {
                    // Only the first non-null assignment after a load becomes the search baseline;
                    // later assignments, including filtered or re-sorted ones, leave savedUppers as
                    // it is.
                    if (this.savedUppers == null)
                        this.savedUppers = value;
                });
            }
        }

        #region commands
        ICommand refreshCommand;
        public ICommand RefreshCommand
        {
            get
            {
                return this.ReturnCommand(ref this.refreshCommand, async () =>
                {
                    await this.refreshAction();
                },
                () => { return !this.IsRefreshing; });
            }
        }

        ICommand cleanSearchCommand;
        public ICommand CleanSearchCommand
        {
            get
            {
                return this.ReturnCommand(ref this.cleanSearchCommand, this.cleanSearchAction);
            }
        }

        ICommand inviteUpperCommand;
        public ICommand InviteUpperCommand
        {
            get
            {
                return this.ReturnCommand(ref this.inviteUpperCommand, this.InviteUpperAction);
            }
        }
        #endregion

        public ContactsViewModel()
        {
            // A forced reload bypasses the group-user cache and also asks for fresh live statuses.
            MessagingServiceFactory.Current.Subscribe("leftMenu.reloadDiscussions", async svc => await this.DisplayContent(force: true));

            // A membership change only requests the active-user list; the statuses arrive later as
            // GetActiveGroupUppers and are applied by TreatUserStatus.
            Session.Current.InternalWebsocketClient.On<GroupUppersChange>(this, async response => await UserSevice.GetActiveGroupUsers());
            Session.Current.InternalWebsocketClient.On<GetActiveGroupUppers>(this, response => TreatUserStatus(response));
        }

        ~ContactsViewModel()
        {
            MessagingServiceFactory.Current.Unsubscribe("leftMenu.reloadDiscussions");
        }

        // The members and their live statuses are asked for on each load (a group switch reloads the menu).
        public override async Task InitViewModel() => await this.DisplayContent(force: true);

        void TreatUserStatus(GetActiveGroupUppers websocketResponse)
        {
            // Works on the list currently shown, which may be a search result, and replaces Uppers
            // with the re-sorted copy.
            var savedUppers = this.Uppers;
            if (savedUppers == null)
                return;

            foreach (UserDiscussionViewModel groupUser in savedUppers)
            {
                RealtimeGroupUser responseUser = websocketResponse.ActiveGroupUsers.FirstOrDefault(u => u.Id == groupUser.GroupUserId);
                // A member missing from the websocket payload is treated as offline, so each push
                // fully overrides earlier states.
                if (responseUser == null)
                {
                    groupUser.SetAvailability(UserAvailability.Offline);
                    continue;
                }

                switch (responseUser.State)
                {
                    case UserStateKind.available: groupUser.SetAvailability(UserAvailability.Available); break;
                    case UserStateKind.away: groupUser.SetAvailability(UserAvailability.Absent); break;
                    case UserStateKind.busy: groupUser.SetAvailability(UserAvailability.Busy); break;
                    default: groupUser.SetAvailability(UserAvailability.Offline); break;
                }
            }

            // Sorts by the numeric value of UserAvailability, highest first; members with equal
            // availability keep their current relative order because the LINQ sort is stable.
            this.Uppers = savedUppers.OrderByDescending(x => (int)x.Availability)
                                     .ToObservableCollection();
        }

        async Task DisplayContent(bool force)
        {
            // With no current group the id falls back to 0, which GetRemoteData answers with null
            // and Render turns into an empty list.
            IEnumerable<GroupUser> fromAPI = await this.GetRemoteData(groupId: Session.Current.Group?.Id ?? 0,
                                                                      force: force);

            this.savedUppers = null;
            this.Uppers = this.Render(fromAPI);

            // Live statuses are requested only on forced loads; an unforced load from cache shows
            // members without re-requesting availability.
            if (force)
                await UserSevice.GetActiveGroupUsers();
        }

        ObservableCollection<UserDiscussionViewModel> Render(IEnumerable<GroupUser> users)
        {
            if (users == null || !users.Any())
                return new ObservableCollection<UserDiscussionViewModel>();

            return users.Select(UserDiscussionViewModel.FromModel).ToObservableCollection();
        }

        async Task<IEnumerable<GroupUser>> GetRemoteData(long groupId, bool force)
        {
            if (groupId == 0)
                return null;

            var cacheService = Caching.Factory.Instantiate<Caching.Interfaces.IGroupCacheService>();
            IEnumerable<GroupUser> basedContent = null;

            // The cache is read only for unforced loads; a null cache result also falls through to
            // the service.
            if (!force)
                basedContent = cacheService.GetGroupUsers(groupId);

            if (force || basedContent == null)
            {
                var svc = Services.Factory.Instantiate<Services.Interfaces.IGroupService>();
                basedContent = (await svc.GetUsers(groupId, exculdeCurrent: false))?.ToList();

                // Empty or null service results are not cached, so the next unforced load asks the
                // service again.
                if (basedContent != null && basedContent.Any())
                    cacheService.SaveGroupUsers(groupId, basedContent);
            }

            return basedContent;
        }

        async Task refreshAction()
        {
            this.IsRefreshing = true;
            try
            {
                await this.DisplayContent(force: true);
            }
            finally
            {
                // Reset in finally so a failed load does not leave the refresh command disabled.
                this.IsRefreshing = false;
            }
        }

        void cleanSearchAction() => Search = string.Empty;

        void InviteUpperAction() => MessagingServiceFactory.Current.SendMessages(new[] { "leftMenu.hide", "leftMenu.inviteInCurrentTopic" });
    }
}
