/*
 * Backs a group detail screen, loading the group, its topics and its users from the group cache or
 * from the group and topic services, and exposing them as bindable properties and collections.
 * InitViewModel takes the group id from the session, subscribes to "group.upperMoved" and loads
 * the view, and UnInitViewModel drops that subscription. Renaming, uploading a logo and removing a
 * logo each call the group service and then reload with force, which skips the cache and
 * overwrites it. Deleting a user empties the cached details and broadcasts the removed id so the
 * subscribed handler prunes the lists in place.
 */
using WelvaDex.App.Caching.Interfaces;
using WelvaDex.App.Caching.Objects;
using WelvaDex.App.Popups;
using WelvaDex.App.Popups.System;
using WelvaDex.App.ViewModels.Popups;
using WelvaDex.App.ViewModels.Topic;
using WelvaDex.Core;
using WelvaDex.Core.Extensions;
using WelvaDex.Core.Utils;
using WelvaDex.Core.Translate;
using WelvaDex.Data.Models;
using WelvaDex.App.Services;
using WelvaDex.App.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Application = WelvaDex.Core.Application;

namespace WelvaDex.App.ViewModels.Group
{
    public class GroupDetailViewModel : ViewModelBase, IInitializableFromModel<Data.Models.Group>
    {
        /// <summary>
        /// Shows localized loading text until InitializeFromModel sets the group name.
        /// </summary>
        private string title = "LOADING".InternationalizeString();
        public string Title
        {
            get
            {
                return title;
            }

            set
            {
                SetProperty(ref title, value);
            }
        }

        /// <summary>
        /// Holds the current time until the model supplies the real creation date.
        /// </summary>
        private DateTime creationDate = DateTime.Now;
        public DateTime CreationDate
        {
            get
            {
                return creationDate;
            }

            set
            {
                SetProperty(ref creationDate, value);
            }
        }

        private ObservableCollection<UserViewModel> owners = new ObservableCollection<UserViewModel>();
        public ObservableCollection<UserViewModel> Owners
        {
            get { return owners; }
            // Replacing either list raises HasMember and TotalUpper as well, because both are
            // computed from the collections (a removal in place raises them too).
            set { SetProperty(ref owners, value, () => { OnPropertyChanged(nameof(HasMember), nameof(TotalUpper)); }); }
        }

        private ObservableCollection<UserViewModel> members = new ObservableCollection<UserViewModel>();
        public ObservableCollection<UserViewModel> Members
        {
            get { return members; }
            set { SetProperty(ref members, value, () => { OnPropertyChanged(nameof(HasMember), nameof(TotalUpper)); }); }
        }

        /// <summary>
        /// Only Members is checked, so a group with owners but no other users reports false.
        /// </summary>
        public bool HasMember => Members.Any();

        private ObservableCollection<Topic.TopicViewModel> topics = new ObservableCollection<Topic.TopicViewModel>();
        public ObservableCollection<Topic.TopicViewModel> Topics
        {
            get { return topics; }
            // TotalTopic is computed from the collection, so replacing the list has to raise it by
            // hand.
            set { SetProperty(ref topics, value, () => { OnPropertyChanged(nameof(TotalTopic)); }); }
        }

        /// <summary>
        /// Set from the session in InitViewModel and overwritten by InitializeFromModel; every
        /// command and service call uses it as the group id.
        /// </summary>
        private long id;

        private bool isOwner = false;
        public bool IsOwner { get { return isOwner; } set { SetProperty(ref isOwner, value); } }
        private bool canDeleteLogo = false;
        public bool CanDeleteLogo { get { return canDeleteLogo; } set { SetProperty(ref canDeleteLogo, value); } }

        private AvatarViewModel logo;
        public AvatarViewModel Logo { get { return logo; } set { SetProperty(ref logo, value); } }

        private bool isRefreshing;
        public bool IsRefreshing { get { return isRefreshing; } set { SetProperty(ref isRefreshing, value); } }

        public int TotalTopic => Topics.Count();
        /// <summary>
        /// For example, 2 owners and 3 members give 5.
        /// </summary>
        public int TotalUpper => Members.Count() + Owners.Count();

        private ICommand refreshCommand;
        /// <summary>
        /// Created once and then reused. IsRefreshing is reset in finally, so a failed reload still
        /// clears the refresh indicator.
        /// </summary>
        public ICommand RefreshCommand => refreshCommand ?? (refreshCommand = new Command(async () =>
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
        }, () => !IsRefreshing));

        /// <summary>
        /// Each flag is true while its action runs and is read by that command's can-execute
        /// predicate.
        /// </summary>
        private bool editing = false;
        private ICommand editNameCommand;
        public ICommand EditNameCommand => ReturnCommand(ref editNameCommand, EditNameAction, () => !editing);
        private bool uploading = false;
        private ICommand uploadPhotoCommand;
        public ICommand UploadPhotoCommand => ReturnCommand(ref uploadPhotoCommand, UploadPhotoAction, () => !uploading);
        private bool removing = false;
        private ICommand removePhotoCommand;
        public ICommand RemovePhotoCommand => ReturnCommand(ref removePhotoCommand, async () => await RemovePhotoAction(), () => !removing);
        private bool closing = false;
        private ICommand closeCommand;
        public ICommand CloseCommand => ReturnCommand(ref closeCommand, async () => await CloseAction(), () => !closing);

        public override async Task UnInitViewModel()
        {
            // Removes the handler that InitViewModel registers, so these two calls have to stay
            // paired.
            MessagingServiceFactory.Current.Unsubscribe<long>("group.upperMoved");
            // Awaits an already completed task only so the method has something to await.
            await Task.FromResult(true);
        }

        public override async Task InitViewModel()
        {
            id = Application.Current.Session.Group.Id;
            // The handler searches Members first and then Owners. An id found in neither list
            // returns before any notification is raised. Removing in place does not run the
            // collection setters, so HasMember and TotalUpper are raised explicitly below.
            MessagingServiceFactory.Current.Subscribe<long>("group.upperMoved", (svc, upperId) =>
            {
                var memb = Members.FirstOrDefault(x => x.GroupUserId == upperId);
                if (memb != null)
                {
                    Members.Remove(memb);
                }
                else
                {
                    var owner = Owners.FirstOrDefault(x => x.GroupUserId == upperId);
                    if (owner == null)
                    {
                        return;
                    }

                    Owners.Remove(owner);
                }
                OnPropertyChanged(nameof(HasMember), nameof(TotalUpper));
            });
            await InitializeView(id);
        }

        private async Task InitializeView(long groupId, bool force = false)
        {
            var cacheService = Caching.Factory.Instantiate<IGroupCacheService>();
            GroupDetailCacheObject response = null;

            // A normal load reads the cache first, and a miss (null) falls through to the
            // services. A forced load always fetches and then overwrites the cache entry.
            if (!force)
            {
                response = cacheService.GetGroupDetails(groupId);
            }

            if (response == null || force)
            {
                response = await GetRemoteData(groupId);
                cacheService.SaveGroupDetails(groupId, response);
            }

            // The group goes first because it sets IsOwner, which InitializeUppersLists reads when
            // it decides whether each user can be deleted.
            InitializeFromModel(response.Group);
            InitializeTopicList(response.Topics);
            InitializeUppersLists(response.GroupUsers);

        }

        private async Task CloseAction()
        {
            closing = true;
            try
            {
                // closing is cleared in finally, so a failed pop does not leave the command
                // disabled.
                await CurrentNavigation.PopModalAsync();
            }
            finally
            {
                closing = false;
            }
        }

        private void EditNameAction()
        {
            editing = true;
            try
            {
                // The push is not awaited, so editing goes back to false as soon as the popup is
                // pushed, not when the user confirms.
                CurrentNavigation.PushPopupOnMainThreadAsync(new PromptPopup(
                    "EDIT_GROUP_NAME_TITLE".InternationalizeString(Area.none),//titleText
                    "EDIT_GROUP_NAME_MSG".InternationalizeString(Area.none),//message
                    "EDIT".InternationalizeString(),//okBtnText
                    async (newValue) =>
                    {
                        await EditGroupNameAction(newValue);
                    },
                    Title
                 ));
            }
            finally
            {
                editing = false;
            }
        }

        private async Task EditGroupNameAction(string newName)
        {
            // Because of ConfigureAwait(false), the lines after the rename may run off the UI
            // thread. The session gets the renamed group, other listeners get it through
            // "group.editCurrent", and the refresh reloads this view without the cache.
            var response = await Services.Factory.Instantiate<IGroupService>().RenameGroup(id, newName).ConfigureAwait(false);
            Application.Current.Session.SetGroup(response);

            MessagingServiceFactory.Current.SendMessage<Data.Models.Group>("group.editCurrent", response);
            RefreshCommand.Execute(null);
        }

        private void UploadPhotoAction()
        {
            uploading = true;
            try
            {
                // The popup view model reports whether the upload succeeded. On success the view
                // is reloaded with force, and the group is fetched again so it can be broadcast as
                // "group.editCurrent".
                CurrentNavigation.PushPopupOnMainThreadAsync(new PictureSelectorPopup(new GroupSelectorPopupViewModel(
                     async (success) =>
                     {
                         // A failed or cancelled upload leaves the view untouched.
                         if (success)
                         {
                             await InitializeView(id, true);
                             var response = await Services.Factory.Instantiate<IGroupService>().GetGroup(id);
                             MessagingServiceFactory.Current.SendMessage<Data.Models.Group>("group.editCurrent", response);
                         }
                     }
                 )));
            }
            finally
            {
                uploading = false;
            }
        }

        private async Task RemovePhotoAction()
        {
            removing = true;
            try
            {
                // After the image is removed, the forced reload recomputes Logo and sets
                // CanDeleteLogo to false, because the group no longer has a picture.
                await Services.Factory.Instantiate<IGroupService>().RemoveImage(id);
                await InitializeView(id, true);
            }
            finally
            {
                removing = false;
            }
        }

        private async Task<GroupDetailCacheObject> GetRemoteData(long groupId)
        {
            var svc = Services.Factory.Instantiate<IGroupService>();

            // The three service calls run one after another, and each must finish before the next
            // one starts.
            var response = new GroupDetailCacheObject
            {
                Group = await svc.GetGroup(groupId),
                Topics = await Services.Factory.Instantiate<ITopicService>().GetAllGroupTopics(groupId),
                GroupUsers = await svc.GetUsers(groupId, false, false),
            };
            return response;
        }

        private void InitializeTopicList(IEnumerable<Data.Models.Topic> list)
        {
            // The whole collection is replaced, which raises TotalTopic through the setter. Each
            // topic is marked as not changeable here.
            Topics = list
                .Select(t => new Topic.TopicViewModel()
                .With(x => x.InitializeFromModel(t))
                .With(x => x.CanChangeTopic = false))
                .ToObservableCollection();
        }

        private void InitializeUppersLists(IEnumerable<GroupUser> groupUsers)
        {
            // A user is deletable only when the viewer owns the group and the user is not the
            // viewer, compared by KeeperToken against the session user's Sub. Owners get the flag
            // but no DeleteAction.
            Owners = groupUsers
                .Where(b => b.Role == GroupRoleKind.owner)
                .Select(o => new EditableUserViewModel()
                .With(x => x.InitializeFromModel(o))
                .With(x => x.IsDeletable = IsOwner && o.Upper.KeeperToken != Application.Current.Session.User.Sub))
                .Cast<UserViewModel>()
                .ToObservableCollection();

            // Members takes every role other than owner. A DeleteAction is attached only to
            // deletable members, and it captures that member's group-user id for DeleteUpper.
            Members = groupUsers
                .Where(b => b.Role != GroupRoleKind.owner)
                .Select(u => new EditableUserViewModel()
                .With(x => x.InitializeFromModel(u), y =>
                {
                    y.IsDeletable = IsOwner && u.Upper.KeeperToken != Application.Current.Session.User.Sub;
                    if (y.IsDeletable)
                    {
                        y.DeleteAction = async () => await DeleteUpper(u.Id);
                    }
                }))
                .Cast<UserViewModel>()
                .ToObservableCollection();
        }

        public async Task DeleteUpper(long upperId)
        {
            // After the server removal, the cache entry is emptied so the next normal load fetches
            // fresh data. The message then triggers the "group.upperMoved" handler, which may run
            // off the UI thread because of ConfigureAwait(false).
            await Services.Factory.Instantiate<IGroupService>().RemoveUser(upperId).ConfigureAwait(false);
            Caching.Factory.Instantiate<IGroupCacheService>().EmptyGroupDetails(id);
            MessagingServiceFactory.Current.SendMessage<long>("group.upperMoved", upperId);
        }

        public void InitializeFromModel(Data.Models.Group response)
        {
            // A null group leaves the current state unchanged.
            if (response is null)
            {
                return;
            }

            id = response.Id;
            Title = response.Name;
            // True when any of the group's users has the owner role and a KeeperToken equal to the
            // session user's Sub.
            IsOwner = response.Uppers.Any(x => x.Role == GroupRoleKind.owner && x.Upper.KeeperToken == Application.Current.Session.User.Sub);
            CreationDate = response.CreationDate;
            // Set after IsOwner, because it needs both a picture and ownership.
            CanDeleteLogo = response.Picture != null && IsOwner;
            Logo = new AvatarViewModel
            {
                DisplayName = title,
                Picture = MediaViewModel.FromResponse(response.Picture)
            };
        }
    }
}
