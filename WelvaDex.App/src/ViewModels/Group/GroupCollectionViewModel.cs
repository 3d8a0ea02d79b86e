using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using WelvaDex.App.Popups.Group;
using WelvaDex.App.Services;
using WelvaDex.App.Views.Group;
using WelvaDex.Core.Extensions;
using WelvaDex.Core.Insights;
using WelvaDex.Data.Models;
using Xamarin.Forms;
using static WelvaDex.App.Caching.Factory;
using GroupService = WelvaDex.App.Services.Factory;
namespace WelvaDex.App.ViewModels.Group
{
    /// <summary>
    /// Group collection view model.
    /// </summary>
    public class GroupCollectionViewModel : ViewModelBase
    {
        private ObservableCollection<GroupViewModel> collection;
        private bool loading;
        private bool canGoBack;
        private ICommand goBackCommand;
        private ICommand refreshCommand;
        private ICommand addNewGroupCommand;

        /// <summary>
        /// Gets the current selector.
        /// </summary>
        /// <value>The selector.</value>
        private GroupSelectorPage Selector => ParentElement as GroupSelectorPage;

        /// <summary>
        /// Inits the view model.
        /// </summary>
        /// <returns>The task.</returns>
        public override async Task InitViewModel()
        {
            // Initial load reads from the cache and falls back to the server only when the cache
            // is empty.
            await Render();
        }

        /// <summary>
        /// Gets or sets the collection.
        /// </summary>
        /// <value>The collection.</value>
        public ObservableCollection<GroupViewModel> Collection
        {
            get => collection;
            set => SetProperty(ref collection, value);
        }

        /// <summary>
        /// Gets or sets a value indicating this <see cref="GroupCollectionViewModel" /> is loading.
        /// </summary>
        /// <value><c>true</c> if loading; otherwise, <c>false</c>.</value>
        public bool IsLoading
        {
            get => loading;
            set => SetProperty(ref loading, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="GroupCollectionViewModel" /> can go back.
        /// </summary>
        /// <value><c>true</c> if can go back; otherwise, <c>false</c>.</value>
        public bool CanGoBack
        {
            get => canGoBack;
            set => SetProperty(ref canGoBack, value);
        }

        /// <summary>
        /// Gets the go back command.
        /// </summary>
        /// <value>The go back command.</value>
        public ICommand GoBackCommand => ReturnCommand(ref goBackCommand, async () => await CancelAction());

        /// <summary>
        /// Gets the refresh command.
        /// </summary>
        /// <value>The refresh command.</value>
        public ICommand RefreshCommand => ReturnCommand(ref refreshCommand, async () => await RefreshAction(), () => !IsLoading);

        /// <summary>
        /// Gets the add new group command.
        /// </summary>
        /// <value>The add new group command.</value>
        public ICommand AddNewGroupCommand =>
            addNewGroupCommand ?? (addNewGroupCommand = new Command(async () => await AddNewGroupAction()));

        /// <summary>
        /// Adds the new group action.
        /// </summary>
        /// <returns>The new group action.</returns>
        private async Task AddNewGroupAction()
        {
            // Opens on the main thread because Render can reach this after an await on another
            // thread.
            await CurrentNavigation.PushPopupOnMainThreadAsync(new GroupCreationPopup());
        }

        /// <summary>
        /// Cancel this instance.
        /// </summary>
        /// <returns>The cancel.</returns>
        private async Task CancelAction()
        {
            // Close the popup by quiting the Modal Page
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync();
        }

        /// <summary>
        /// Refreshs the action.
        /// </summary>
        /// <returns>The action.</returns>
        private async Task RefreshAction()
        {
            // Set before rendering so RefreshCommand's can-execute check rejects a second refresh
            // while this one is running.
            IsLoading = true;
            try
            {
                await Render(true);
            }
            finally
            {
                // Reset in finally so a failed fetch does not leave the refresh command disabled
                // for good.
                IsLoading = false;
            }
        }

        /// <summary>
        /// Gets the groups of the current user.
        /// </summary>
        /// <returns>The groups.</returns>
        /// <param name="force">If set to <c>true</c> force.</param>
        private async Task<IEnumerable<Data.Models.Group>> GetGroups(bool force)
        {
            // Stays null when the cache returns null, so Render would then throw while
            // enumerating; only a non-null empty cache result triggers the server fetch.
            IEnumerable<Data.Models.Group> values = null;
            var cacheService = Instantiate<Caching.Interfaces.IGroupCacheService>();
            if (!force)
            {
                values = cacheService.GetUserGroups();
            }
            // The server is queried on a forced refresh or when the cache holds an empty list; a
            // filled cache skips the network entirely.
            if (force || (values != null && !values.Any()))
            {
                // Get the value ...
                values = (await GetRemoteValues()).ToList();

                // Save it in cache
                cacheService.SaveUserGroups(values);
            }
            return values;
        }

        /// <summary>
        /// Gets the remote groups.
        /// </summary>
        /// <returns>The remote groups.</returns>
        private async Task<IEnumerable<Data.Models.Group>> GetRemoteValues()
        {
            return await GroupService.Instantiate<Services.Interfaces.IGroupService>().GetList();
        }

        /// <summary>
        /// Render this instance.
        /// </summary>
        /// <returns>The task.</returns>
        private async Task Render()
        {
            await Render(false);
        }

        /// <summary>
        /// Render this instance.
        /// </summary>
        /// <returns>The task.</returns>
        /// <param name="force">If set to <c>true</c> force.</param>
        private async Task Render(bool force)
        {
            // Replaced first with an empty collection so the view clears while the groups load.
            Collection = new ObservableCollection<GroupViewModel>();
            var values = await GetGroups(force);
            var list = new List<GroupViewModel>();
            foreach (var item in values)
            {
                // The add-button entry is ordered first below, so any such entry must come from
                // FromDataModel itself.
                list.Add(GroupViewModel.FromDataModel(item));
            }
            // List ordering
            Collection = list
                .OrderByDescending(g => g.IsAddButton ? 1 : 0)
                .ThenByDescending(x => (x.IsCurrentGroup ? 1 : 0))
                .ThenByDescending(x => (x.HasUnreadNotification ? 1 : 0))
                .ThenByDescending(x => x.accessCount)
                .ThenByDescending(x => x.lastAccessDate)
                .ThenBy(x => x.Title)
                .ToObservableCollection();

            // Auto show on startup (if option)
            if (Collection.Any(b => !b.IsAddButton) && !Selector.options.ShowAddDialogOnStartup)
            {
                // Returns without opening the popup only when at least one real group exists and
                // the startup option is off; with no real groups the creation popup always opens.
                return;
            }

            // Show the popup for group creation
            await AddNewGroupAction();
        }
    }
}
