/*
 * Shows a popup with a busy message, defaulting to translated wait text; callers can change it
 * later from any thread, because updates are sent to the main thread.
 */
using Rg.Plugins.Popup.Pages;
using WelvaDex.Core.Translate;
using WelvaDex.Core.Utils.Device;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusyPopup : PopupPage
    {
        public BusyPopup() : this("PLEASE_WAIT".InternationalizeString())
        {
        }

        public BusyPopup(string message)
        {
            // Must run first, since it loads the XAML that sets messageLabel.
            InitializeComponent();

            messageLabel.Text = message;
        }
         public void SetMessage(string message )
        {
            // Label changes must happen on the UI thread.
            ThreadManagerFactory.ExecuteOnMainThread(() =>
            {
                messageLabel.Text = message;
            });
        }
    }
}
