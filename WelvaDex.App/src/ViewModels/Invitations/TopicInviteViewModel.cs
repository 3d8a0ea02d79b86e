/*
 * Lets the user invite people to a topic from three sources: group members who are not yet on the
 * topic, typed email addresses and phone contacts that have an email. InitViewModel loads the
 * members and contacts and keeps the full lists in savedUppers and savedContacts, so the two
 * search properties can filter from them and restore them. Changes to the email list and
 * selections recompute CanInvite. Three visibility flags act as tabs, switched by the show
 * commands. InviteUsers gathers the chosen addresses, sends them through ITopicService, logs an
 * insights event and then runs the callback from the context passed to SetContext.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using WelvaDex.App.Services;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.App.Views.Invitation;
using WelvaDex.Core;
using WelvaDex.Core.Extensions;
using WelvaDex.Core.Insights;
using WelvaDex.Core.Translate;
using WelvaDex.Core.Utils;
using WelvaDex.Core.Utils.AddressBook;
using WelvaDex.Core.Utils.Helpers;
using WelvaDex.Data.Models;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace WelvaDex.App.ViewModels.Invitations
{
    public class TopicInviteViewModel : ViewModelBase
    {
        #region private properties
        /// <summary>
        /// Topic the invitations are sent to, set by the constructor or by SetContext.
        /// RetreiveUppers reads the topic from the session instead.
        /// </summary>
        long topicId;
        /// <summary>
        /// Unfiltered lists that UpperSearch and ContactSearch filter from and restore when their
        /// text is blank.
        /// </summary>
        ObservableCollection<SelectableUserViewModel> savedUppers;
        ObservableCollection<SelectablePhoneContactViewModel> savedContacts;
        #endregion

        public TopicInviteViewModel()
        {
            // Creates the collection before the handler below is attached to it.
            if (Emails == null)
            {
                Emails = new ObservableCollection<EmailEntryViewModel>();
            }

            // The handler is attached to this collection instance only, so adding or removing an
            // entry recomputes CanInvite.
            Emails.CollectionChanged += (sdr, evt) =>
            {
                SetCanInviteValue();
            };

            // The group members tab is the one shown first.
            IsUppersVisible = true;
            // Removes the first entry whose address matches the message text exactly, and does
            // nothing if there is none. The removal raises CollectionChanged, which recomputes
            // CanInvite.
            MessagingServiceFactory.Current.Subscribe<string>("invite.deleteMailAddress", (svc, emailAddress) =>
            {
                var mailToDelete = Emails.FirstOrDefault(x => x.Email == emailAddress);
                if (mailToDelete == null)
                {
                    return;
                }

                Emails.Remove(mailToDelete);
            });
        }

        /// <summary>
        /// Runs the parameterless constructor first, so the email list and the subscription exist
        /// before the id is stored.
        /// </summary>
        public TopicInviteViewModel(long topicId) : this()
        {
            this.topicId = topicId;
        }

        /// <summary>
        /// CanInvite is true when any member is selected, any email has been entered or any contact
        /// is selected. For example, no members, one typed email and no contacts gives true.
        /// </summary>
        void SetCanInviteValue()
        {
            bool val = false;
            if (Uppers != null)
            {
                val = Uppers.Any(u => u.Selected);
            }

            if (Emails != null)
            {
                val |= Emails.Count() > 0;
            }

            if (Contacts != null)
            {
                val |= Contacts.Any(c => c.Selected);
            }

            CanInvite = val;
        }

        /// <summary>
        /// Re-evaluates the enabled state of the three list tab commands.
        /// </summary>
        void RefreshShowListCommands()
        {
            (ShowUpperListCommand as Command)?.ChangeCanExecute();
            (ShowEmailListCommand as Command)?.ChangeCanExecute();
            (ShowContactListCommand as Command)?.ChangeCanExecute();
        }

        #region bindable properties
        #region upper properties
        string upperSearch;
        public string UpperSearch
        {
            get => upperSearch;
            // A blank search restores the saved list. Otherwise the method keeps the items whose
            // DisplayName contains the text, ignoring case, so "an" matches "Anna". The filtered
            // collection holds the same item objects, so selections survive filtering.
            set => SetProperty(ref upperSearch, value, nameof(UpperSearch), () =>
            {
                if (string.IsNullOrWhiteSpace(upperSearch))
                {
                    CanClearUpperSearch = false;
                    Uppers = savedUppers;
                    return;
                }

                CanClearUpperSearch = true;
                Uppers = savedUppers?.Where(x => x.DisplayName.ToLower().Contains(value.ToLower())).ToObservableCollection();
            });
        }

        bool isUppersVisible;
        public bool IsUppersVisible
        {
            get => isUppersVisible;
            set => SetProperty(ref isUppersVisible, value);
        }

        ICommand showUpperListCommand;
        /// <summary>
        /// Shows only the members tab. CanExecute is false while that tab is already visible, and
        /// RefreshShowListCommands updates all three tab buttons.
        /// </summary>
        public ICommand ShowUpperListCommand => showUpperListCommand ?? (showUpperListCommand = new Command(
            () =>
            {
                IsUppersVisible = true;
                IsEmailsVisible = false;
                IsContactsVisible = false;
                RefreshShowListCommands();
            }, () => !IsUppersVisible));

        bool canClearUpperSearch;
        public bool CanClearUpperSearch
        {
            get => canClearUpperSearch;
            set => SetProperty(ref canClearUpperSearch, value);
        }

        ICommand cleanUpperSearchCommand;
        /// <summary>
        /// Clears the search through the setter, so its callback restores the full list.
        /// </summary>
        public ICommand CleanUpperSearchCommand => cleanUpperSearchCommand ?? (cleanUpperSearchCommand = new Command(
            () =>
            {
                UpperSearch = string.Empty;
            }));

        ObservableCollection<SelectableUserViewModel> uppers;
        public ObservableCollection<SelectableUserViewModel> Uppers
        {
            get => uppers;
            set => SetProperty(ref uppers, value);
        }

        /// <summary>
        /// Loads the group's users and the current topic, then keeps only the users whose Id
        /// matches no GroupUser.Id among the topic's uppers. Each kept user is wrapped so that
        /// selecting it can turn CanInvite on.
        /// </summary>
        async Task<ObservableCollection<SelectableUserViewModel>> RetreiveUppers()
        {
            var groupUppers = await Factory.Instantiate<IGroupService>().GetUsers(Session.Current.Group.Id, true, true).ConfigureAwait(false);
            var topic = await Factory.Instantiate<ITopicService>().GetTopic(Session.Current.Topic.Id).ConfigureAwait(false);

            var users = groupUppers?.Where(_ => !topic.Uppers.Any(u => u.GroupUser.Id == _.Id)).Select(u =>
            {
                var user = new SelectableUserViewModel();
                user.InitializeFromModel(u);
                // OR-ing means a selection can set CanInvite to true, while a deselection leaves
                // it as it is until SetCanInviteValue runs again.
                user.OnSelect = b => CanInvite |= b;

                return user;
            }).ToObservableCollection();

            // When no one can be added, the view switches to the contacts tab. The switch is
            // marshalled to the main thread because ConfigureAwait(false) may resume elsewhere.
            if (users == null || !users.Any())
            {
                Device.BeginInvokeOnMainThread(() => ShowContactListCommand.Execute(null));
            }

            return users;
        }
        #endregion

        #region email properties
        string email;
        public string Email
        {
            get
            {
                return email;
            }
            set
            {
                // The value is lowercased before it is stored, so it must not be null.
                SetProperty(ref email, value.ToLower(), nameof(Email));
            }
        }

        bool isEmailsVisible;
        public bool IsEmailsVisible
        {
            get => isEmailsVisible;
            set => SetProperty(ref isEmailsVisible, value);
        }

        ICommand showEmailListCommand;
        public ICommand ShowEmailListCommand => showEmailListCommand ?? (showEmailListCommand = new Command(
            () =>
            {
                IsEmailsVisible = true;
                IsUppersVisible = false;
                IsContactsVisible = false;
                RefreshShowListCommands();
            }, () => !IsEmailsVisible));

        ObservableCollection<EmailEntryViewModel> emails;
        public ObservableCollection<EmailEntryViewModel> Emails
        {
            get => emails;
            set => SetProperty(ref emails, value);
        }

        ICommand addCommand;
        public ICommand AddCommand => ReturnCommand(ref addCommand, AddEmail);

        ICommand clearCommand;
        public ICommand ClearCommand => clearCommand ?? (clearCommand = new Command(
            () =>
            {
                Email = string.Empty;
            }));

        bool hasPhoneContactsPermission;
        public bool HasPhoneContactsPermission
        {
            get => hasPhoneContactsPermission;
            set => SetProperty(ref hasPhoneContactsPermission, value);
        }

        string contactSearch;
        public string ContactSearch
        {
            get
            {
                return contactSearch;
            }
            set
            {
                // Works like UpperSearch, filtering savedContacts by DisplayName.
                SetProperty(ref contactSearch, value, nameof(ContactSearch), () =>
                {
                    if (string.IsNullOrWhiteSpace(contactSearch))
                    {
                        CanClearContactSearch = false;
                        Contacts = savedContacts;
                        return;
                    }

                    CanClearContactSearch = true;
                    Contacts = savedContacts?.Where(x => x.DisplayName.ToLower().Contains(value.ToLower())).ToObservableCollection();
                });
            }
        }

        bool isContactsVisible;
        public bool IsContactsVisible
        {
            get => isContactsVisible;
            set => SetProperty(ref isContactsVisible, value);
        }

        ICommand showContactListCommand;
        public ICommand ShowContactListCommand => showContactListCommand ?? (showContactListCommand = new Command(
            () =>
            {
                IsContactsVisible = true;
                IsEmailsVisible = false;
                IsUppersVisible = false;
                RefreshShowListCommands();
            }, () => !IsContactsVisible));

        bool canClearContactSearch;
        public bool CanClearContactSearch
        {
            get => canClearContactSearch;
            set => SetProperty(ref canClearContactSearch, value);
        }

        ICommand cleanContactSearchCommand;
        public ICommand CleanContactSearchCommand => cleanContactSearchCommand ?? (cleanContactSearchCommand = new Command(
            () =>
            {
                ContactSearch = string.Empty;
            }));

        ObservableCollection<SelectablePhoneContactViewModel> contacts;
        public ObservableCollection<SelectablePhoneContactViewModel> Contacts
        {
            get => contacts;
            set
            {
                // The first list assigned while savedContacts is still null also becomes the saved
                // base. Later filtered results do not replace that base.
                SetProperty(ref contacts, value, nameof(Contacts), () =>
                {
                    if (savedContacts == null)
                    {
                        savedContacts = value;
                    }
                });
            }
        }

        ICommand gotoAppSettingsCommand;
        /// <summary>
        /// Reloads the contacts only when the settings screen could be opened. savedContacts is
        /// kept unless it is null.
        /// </summary>
        public ICommand GotoAppSettingsCommand => gotoAppSettingsCommand ?? (gotoAppSettingsCommand = new Command(
            async () =>
            {
                if (CrossPermissions.Current.OpenAppSettings())
                {
                    Contacts = await RetreiveContacts();
                }
            }));

        /// <summary>
        /// Checks the contacts permission and asks for it if it is not granted, using the answer
        /// when the result contains it. HasPhoneContactsPermission reflects the final status.
        /// Without permission the method returns null. Otherwise it wraps each address book contact
        /// that has a non-blank email.
        /// </summary>
        async Task<ObservableCollection<SelectablePhoneContactViewModel>> RetreiveContacts()
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Contacts);
            if (status != PermissionStatus.Granted)
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Contacts);
                if (results.ContainsKey(Permission.Contacts))
                {
                    status = results[Permission.Contacts];
                }
            }

            HasPhoneContactsPermission = status == PermissionStatus.Granted;
            if (status != PermissionStatus.Granted)
            {
                return null;
            }

            return AddressBookFactory.Get().GetContacts(c => !string.IsNullOrWhiteSpace(c.Email))
                .Select(c => new SelectablePhoneContactViewModel(c.FirstName, c.LastName, c.Email, c.ImageData)
                {
                    OnSelect = b => CanInvite |= b
                })
                .ToObservableCollection();
        }
        #endregion
        #endregion

        #region commands
        /// <summary>
        /// A blank input is ignored. The same valid address can be added more than once.
        /// </summary>
        private void AddEmail()
        {
            if (string.IsNullOrWhiteSpace(Email))
            {
                return;
            }

            if (!EmailValidator.IsValid(Email))
            {
                // ParentElement must be a TopicInvitePage, because its InvalidEmail label is shown
                // here.
                TopicInvitePage view = ParentElement as TopicInvitePage;
                view.InvalidEmail.IsVisible = true;

                // Hides the label after 1.5 seconds. Returning false makes the timer fire only
                // once.
                Device.StartTimer(TimeSpan.FromMilliseconds(1500), () =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        view.InvalidEmail.IsVisible = false;
                    });
                    return false;
                });

                Email = string.Empty;
                return;
            }

            // Adding the entry raises CollectionChanged, which enables inviting. The input is then
            // cleared for the next address.
            Emails.Add(new EmailEntryViewModel { Email = this.Email });
            Email = string.Empty;
        }

        /// <summary>
        /// Invites people as follows: show the busy state, collect addresses, close this modal,
        /// send, log, hide the busy state, close the remaining modals and call AfterInvite.
        /// </summary>
        private async Task InviteUsers()
        {
            await ShowBusy();

            var emailList = new List<string>();

            // Every typed email is included, but only selected contacts and members. The lists
            // read are the current, possibly filtered, collections, so selected items hidden by a
            // search are left out.
            Emails?.ForEach(e => emailList.Add(e.Email));
            Contacts?.ForEach(e =>
            {
                if (!e.Selected) return;
                emailList.Add(e.Email);
            });

            Uppers?.ForEach(e =>
            {
                if (!e.Selected) return;
                emailList.Add(e.Email);
            });

            // The invite modal is closed before sending, while the busy indicator stays up.
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync();

            // With no addresses the service is not called, but the event is still logged.
            if (emailList?.Count() > 0)
            {
                SetBusyMessage(StringExtensions.InternationalizeString("SENDING_INVITATION_MESSAGE", Area.topic));
                // Owner rights are granted when the context role is owner. Because of
                // ConfigureAwait(false), the code after this may run off the UI thread.
                await Factory.Instantiate<ITopicService>().InviteUserOnTopic(topicId, emailList, context.Role == InviteAs.owner).ConfigureAwait(false);
            }

            // ApplicationInsights
            this.InsightsEvents(ApplicationInsightsEvents.topicInviteUser, new Dictionary<string, string>
            {
                { "groupId", WelvaDex.Core.Application.Current.Session.Group.Id.ToString() },
                { "topicId", WelvaDex.Core.Application.Current.Session.Topic.Id.ToString() },
                { "inviteKind.fromMailAddress", Emails?.Count().ToString() ?? "0" },
                { "inviteKind.fromGroupUppers", Uppers?.Count(u => u.Selected).ToString() ?? "0" },
                { "inviteKind.fromPhoneContacts", Contacts?.Count(c => c.Selected).ToString() ?? "0" },
            });
            
            // Awaiting ContinueWith with an async lambda waits only until the lambda first yields,
            // so AfterInvite can run while the modals are still closing.
            await HideBusy().ContinueWith(async t =>
            {
                await CurrentNavigation.PopAllModalOnMainThreadAsync().ConfigureAwait(false);
            });

            // Runs even when nothing was sent.
            context.AfterInvite?.Invoke();
        }
        #endregion

        #region powered call methods
        /// <summary>
        /// A null context clears the stored context and sets topicId to 0.
        /// </summary>
        internal void SetContext(InvitationContext context)
        {
            this.context = context;
            topicId = context?.Id ?? 0;
        }
        #endregion

        #region Implementation of ViewModelBase contract
        /// <summary>
        /// Loads the members first, then the contacts. Each result is stored both as the shown list
        /// and as the saved base for searching.
        /// </summary>
        public override async Task InitViewModel()
        {
            Uppers = savedUppers = await RetreiveUppers();
            Contacts = savedContacts = await RetreiveContacts();
        }
        #endregion
        #region accessors-evaluators
        InvitationContext context;

        bool canInvite;
        public bool CanInvite
        {
            get => canInvite;
            set => SetProperty(ref canInvite, value);
        }

        ICommand inviteUserCommand;
        /// <summary>
        /// The command only starts InviteUsers. Any failure in it surfaces inside the async lambda.
        /// </summary>
        public ICommand InviteUserCommand => ReturnCommand(ref inviteUserCommand, async () => await InviteUsers());

        ICommand cancelCommand;
        /// <summary>
        /// Closes the invite modal without sending anything, and the close is not awaited.
        /// </summary>
        public ICommand CancelCommand => ReturnCommand(ref cancelCommand, () =>
           {
               Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync();
           });
        #endregion
    }
}
