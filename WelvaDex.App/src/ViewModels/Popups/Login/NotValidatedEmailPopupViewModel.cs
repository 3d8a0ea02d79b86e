using WelvaDex.App.Popups.Login;
using WelvaDex.Core.Extensions;
using WelvaDex.Core.Translate;
using Xamarin.Forms;
using WelvaDex.Data.Api.Services;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using WelvaDex.App.ViewModels.Popups;
using WelvaDex.App.Popups;
using WelvaDex.Core.Utils;

namespace WelvaDex.App.ViewModels.Popups.Login
{
    /// <summary>
    /// Lets the user ask for the confirmation e-mail to be sent again and shows how that goes.
    /// </summary>
    public class NotValidatedEmailPopupViewModel : ViewModelBase
    {
        /// <summary>
        /// Only valid when the popup is the parent element; otherwise null and the send action
        /// fails.
        /// </summary>
        private NotValidatedEmailPopup popup => ParentElement as NotValidatedEmailPopup;

        /// <summary>
        /// Gets or sets a boolean value indicating if the email has been sent.
        /// This value prevent send email action if this value is true
        /// </summary>
        private bool isEmailSent;

        private string upperEmail;

        public NotValidatedEmailPopupViewModel(string upperEmail)
        {
            this.upperEmail = upperEmail;
        }

        private ICommand sendBackCommand;
        public ICommand SendBackCommand => sendBackCommand ?? (sendBackCommand = new Command(async () => { await sendBackAction(); }));

        private async Task sendBackAction()
        {
            // Guards against a second send from repeated taps; it is reset only when the send fails.
            if (isEmailSent) return;
            isEmailSent = true;

            popup.SendBackButton.Text = "UNCONFIRMED_EMAIL_SENDBACK_DOING".InternationalizeString(Area.login);
            popup.CancelButton.IsEnabled = popup.SendBackButton.IsEnabled = false;

            // Falls back to the given colour when the resource key is missing.
            popup.SendBackButton.BackgroundColor = Application.Current.Resources.GetColor("secondary", Color.FromHex("#7d8b92"));

            var api = new AuthService();
            if (!await api.SendBackEmailConfirmationAsync(this.upperEmail))
            {
                // Not sent: the error is shown and the buttons given back, to send again or close.
                ShowError("SERVER_ERROR".InternationalizeString(), "ERROR_OCCURED".InternationalizeString(), TimeSpan.FromSeconds(3));
                isEmailSent = false;
                popup.SendBackButton.Text = "SEND_FEEDBACK_TITLE".InternationalizeString();
                popup.SendBackButton.BackgroundColor = Application.Current.Resources.GetColor("actionColor", Color.FromHex("#109AF2"));
                popup.CancelButton.IsEnabled = popup.SendBackButton.IsEnabled = true;
                return;
            }

            popup.SendBackButton.BackgroundColor = Application.Current.Resources.GetColor("successColor", Color.FromHex("#0acc8d"));

            popup.CancelButton.IsVisible = false;
            // Enabled again after success, but further taps return early because the e-mail was
            // already sent.
            popup.SendBackButton.IsEnabled = true;
            popup.SendBackButton.Text = "UNCONFIRMED_EMAIL_SENDBACK_SUCCESS".InternationalizeString(Area.login);


            // Leaves the success text on screen for 750 ms before closing.
            await Task.Delay(750);

            // Close popup
            await cancelAction();
        }

        private ICommand cancelCommand;
        public ICommand CancelCommand => cancelCommand ?? (cancelCommand = new Command(async () => { await cancelAction(); }));

        private async Task cancelAction()
        {
            await CurrentNavigation.PopPopupOnMainThreadAsync();
        }
    }
}
