/*
 * Groups the three invitation sources (existing uppers, typed email addresses and phone contacts)
 * as child view models, each created once in the constructor and exposed as a bindable property.
 */
using WelvaDex.App.ViewModels.Group;

namespace WelvaDex.App.ViewModels.Invitations
{
	public class InviteUserViewModel : ViewModelBase
	{
		public InviteUserViewModel()
		{
			welvaDex = new UpperListViewModel();
			emails = new EmailsViewModel();
			contacts = new PhoneContactsViewModel();
		}

		private UpperListViewModel welvaDex;
		public UpperListViewModel WelvaDex
		{
			get => welvaDex;
			set => SetProperty(ref welvaDex, value);
		}

		private EmailsViewModel emails;
		public EmailsViewModel Emails
		{
			get => emails;
			set => SetProperty(ref emails, value);
		}

		private PhoneContactsViewModel contacts;
		public PhoneContactsViewModel Contacts
		{
			get => contacts;
			set => SetProperty(ref contacts, value);
		}
	}
}
