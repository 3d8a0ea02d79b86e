/*
 * Sign-up page that pre-fills the view model's email, mirrors the password field's focus into the
 * view model, and moves the cursor to the first-name field whenever the page appears; the public
 * focus methods let other code move focus between fields.
 */
using WelvaDex.App.ViewModels.Login;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.ComponentModel;

namespace WelvaDex.App.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateUserAccount : ViewModelBasePage<CreateUserAccountViewModel>
    {
        /// <summary>
        /// Chains to the email constructor with an empty string, so the page starts with a blank
        /// email.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Do not use ! Only for preview", false)]
        public CreateUserAccount() : this("")
        {
        }

        /// <summary>
        /// The view model is built with the email already set before being handed to the base page.
        /// </summary>
        public CreateUserAccount(string email) : base(new CreateUserAccountViewModel()
        {
            Email = email
        })
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // These two handlers keep IsPasswordFocused true exactly while the password entry has
            // focus.
            passwordField.Focused += (sdr, evt) =>
            {
                ViewModel.IsPasswordFocused = true;
            };

            passwordField.Unfocused += (sdr, evt) =>
            {
                ViewModel.IsPasswordFocused = false;
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, not just the first, so returning to the page refocuses
            // first name.
            FocusToFirstName();
        }

        public void FocusToPassword()
        {
            passwordField.Focus();
        }

        public void FocusToFirstName()
        {
            firstnameField.Focus();
        }

        public void FocusToLastName()
        {
            lastnameField.Focus();
        }
    }
}
