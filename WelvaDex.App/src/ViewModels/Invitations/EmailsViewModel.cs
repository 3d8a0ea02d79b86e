/*
 * Collects lowercase email addresses for invitations: AddCommand validates the typed Email and
 * appends it to Emails, and a messaging subscription removes an address when a delete request
 * arrives.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

using WelvaDex.Core.Utils;
using WelvaDex.Core.Utils.Helpers;

namespace WelvaDex.App.ViewModels.Invitations
{
	public class EmailsViewModel : ViewModelBase
	{
		private string email;
		public string Email
		{
			get => email;
			// Lowercased on entry, so every address added to Emails is lowercase.
			set => SetProperty(ref email, value.ToLower());
		}

		private ObservableCollection<EmailEntryViewModel> emails;
		public ObservableCollection<EmailEntryViewModel> Emails
		{
			get => emails;
			set => SetProperty(ref emails, value);
		}

		private ICommand addCommand;
		public ICommand AddCommand => addCommand ?? (addCommand = new Command(() =>
		{
			// Blank input is ignored, and invalid input sends invite.emailInvalid and clears the
			// field. The same valid address can be added more than once.
			if (string.IsNullOrWhiteSpace(Email))
				return;

			if (!EmailValidator.IsValid(Email))
			{
				MessagingServiceFactory.Current.SendMessage("invite.emailInvalid");
				Email = string.Empty;
				return;
			}

			Emails.Add(new EmailEntryViewModel { Email = Email });
			Email = string.Empty;
		}));

		private ICommand clearCommand;
		public ICommand ClearCommand => clearCommand ?? (clearCommand = new Command(() =>
		{
			Email = string.Empty;
		}));

		public EmailsViewModel()
		{
			Emails = new ObservableCollection<EmailEntryViewModel>();

			// Only the first entry exactly equal to the sent address is removed, and an unknown
			// address is ignored.
			MessagingServiceFactory.Current.Subscribe<string>("invite.deleteMailAddress", (svc, emailAddress) =>
			{
				var mailToDelete = Emails.FirstOrDefault(x => x.Email == emailAddress);
				if (mailToDelete == null)
					return;
				Emails.Remove(mailToDelete);
			});
		}
	}
}
