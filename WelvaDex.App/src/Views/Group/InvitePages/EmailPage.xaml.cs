/*
 * Xamarin.Forms page for an EmailsViewModel that hides the navigation back button and lets callers
 * show or hide the invalid-email element from any thread.
 */
using System;
using System.ComponentModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using WelvaDex.App.ViewModels.Invitations;
using WelvaDex.Core.Utils.Device;

namespace WelvaDex.App.Views.Group.InvitePages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmailPage : ViewModelBasePage<EmailsViewModel>
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Do not use ! Only for preview", false)]
        public EmailPage()
        {
            InitializeComponent();
            // For design
        }

        public EmailPage(EmailsViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
            // Without a back button, leaving this page relies on other navigation.
            NavigationPage.SetHasBackButton(this, false);
        }

        public void SetEmailInvalidVisibility(bool state)
        {
            // Xamarin.Forms views must be changed on the UI thread, so the update is marshalled
            // there for callers on background threads.
            ThreadManagerFactory.ExecuteOnMainThread(() => { emailInvalid.IsVisible = state; });
        }
    }
}
