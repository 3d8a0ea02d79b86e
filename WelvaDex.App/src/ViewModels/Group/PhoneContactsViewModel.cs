/*
 * Lists the phone's address-book contacts that have an email as selectable entries, after checking
 * or requesting the contacts permission, and filters them by a search text. The first list
 * assigned to Contacts is kept as savedContacts. Later searches filter that full list, and
 * clearing the search restores it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelvaDex.App.ViewModels.Invitations;
using WelvaDex.Core.Utils.AddressBook;
using System.Threading.Tasks;
using System.Windows.Input;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using System.Collections.ObjectModel;

namespace WelvaDex.App.ViewModels.Group
{
    public class PhoneContactsViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Reflects the last permission check and is true only when contacts access was granted.
        /// </summary>
        private bool hasPermission;
        private string search;
        private bool canClearSearch;

        #endregion


        #region Commands

        private ICommand cleanSearchCommand;

        public PhoneContactsViewModel() : base()
        {
            // Writes the field directly, bypassing the Contacts setter, so this empty collection
            // is not captured as savedContacts.
            this.contacts = new ObservableCollection<SelectablePhoneContactViewModel>();
        }

        #endregion


        #region Properties

        public bool HasPermission
        {
            get { return this.hasPermission; }
            set
            {
                this.SetProperty(ref this.hasPermission, value);
            }
        }

        public string Search
        {
            get { return this.search; }
            set
            {
                this.SetProperty(ref this.search, value, () =>
                {
                    // A blank or whitespace search restores the saved full list and turns off
                    // clearing.
                    if (string.IsNullOrWhiteSpace(this.search))
                    {
                        this.CanClearSearch = false;
                        this.Contacts = savedContacts;
                    }
                    else
                    {
                        this.CanClearSearch = true;
                        // Matching is a case-insensitive substring test on DisplayName: the search
                        // "AN" becomes "an" and matches names containing "an", "An" or "AN".
                        // Before any list is saved, the shown contacts are left unchanged.
                        if (this.savedContacts != null)
                            this.Contacts = this.savedContacts.Where(x => x.DisplayName.ToLower().Contains(value.ToLower()));
                    }
                });
            }
        }

        public bool CanClearSearch
        {
            get { return this.canClearSearch; }
            set
            {
                this.SetProperty(ref this.canClearSearch, value);
            }
        }

        /// <summary>
        /// Created on first use and then reused. Clearing goes through the Search setter, so the
        /// full list comes back.
        /// </summary>
        public ICommand CleanSearchCommand => this.cleanSearchCommand ??
               (this.cleanSearchCommand = new Command(() => {
                   this.Search = string.Empty;
               }));


        #endregion


        #region Methods

        public override async Task InitViewModel()
        {
            // A denied permission gives null, which becomes an empty list. Copying into a List
            // runs the lazy projection once, so the same entry objects are kept across searches
            // instead of being rebuilt on each enumeration.
            var contacts = await this.GetContacts();
            this.Contacts = new List<SelectablePhoneContactViewModel>(contacts ?? Enumerable.Empty<SelectablePhoneContactViewModel>());
        }

        private async Task<IEnumerable<SelectablePhoneContactViewModel>> GetContacts()
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Contacts);
            // The user is asked only when the permission is not already granted. If the request
            // result has no contacts entry, the earlier status stands.
            if (status != PermissionStatus.Granted)
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Contacts);
                if (results.ContainsKey(Permission.Contacts))
                    status = results[Permission.Contacts];
            }

            this.HasPermission = status == PermissionStatus.Granted;
            if (status != PermissionStatus.Granted) return null;

            // Contacts with a blank or missing email are dropped. The Select is deferred until
            // InitViewModel copies it.
            var phoneContacts = AddressBookFactory.Get().GetContacts(c => !string.IsNullOrWhiteSpace(c.Email));
            return phoneContacts.Select(c => new SelectablePhoneContactViewModel(c.FirstName, c.LastName, c.Email, c.ImageData));
        }

        #endregion


        /// <summary>
        /// Holds the full list from the first non-null assignment to Contacts and is never replaced
        /// afterwards. Every search filters it.
        /// </summary>
        private IEnumerable<SelectablePhoneContactViewModel> savedContacts;

        private IEnumerable<SelectablePhoneContactViewModel> contacts;
        public IEnumerable<SelectablePhoneContactViewModel> Contacts
        {
            get { return this.contacts; }
            set
            {
                this.SetProperty(ref this.contacts, value, () =>
                {
                    // Filter results are also assigned to Contacts, and this null check keeps them
                    // from overwriting the saved full list.
                    if (this.savedContacts == null)
                    {
                        this.savedContacts = value;
                    }
                });
            }
        }
    }
}
