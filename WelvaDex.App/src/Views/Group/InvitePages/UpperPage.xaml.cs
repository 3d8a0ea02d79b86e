/*
 * Hosts an UpperListViewModel page built from compiled XAML, with the view model passed to the
 * ViewModelBasePage base.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelvaDex.App.ViewModels;
using WelvaDex.App.ViewModels.Invitations;

namespace WelvaDex.App.Views.Group.InvitePages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpperPage : ViewModelBasePage<UpperListViewModel>
    {
        /// <summary>
        /// Builds the XAML without a view model, for the designer preview only.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Do not use ! Only for preview")]
        public UpperPage()
        {
            InitializeComponent();
        }

        public UpperPage(UpperListViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();

            // Hides the back button when this page is shown inside a NavigationPage.
            NavigationPage.SetHasBackButton(this, false);
        }
    }
}
