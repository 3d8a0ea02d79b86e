/*
 * Xamarin.Forms page with compiled XAML, driven by a PhoneContactsViewModel passed to its base
 * page.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using WelvaDex.App.ViewModels.Group;

namespace WelvaDex.App.Views.Group.InvitePages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactsPage : ViewModelBasePage<PhoneContactsViewModel>
    {
        /// <summary>
        /// Attributes hide this constructor from editors and warn on any call; it passes no view
        /// model to the base.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Do not use ! Only for preview")]
        public ContactsPage()
        {
            InitializeComponent();
        }

        public ContactsPage(PhoneContactsViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();

            // The navigation bar shows no back button while this page is displayed.
            NavigationPage.SetHasBackButton(this, false);
        }
    }
}
