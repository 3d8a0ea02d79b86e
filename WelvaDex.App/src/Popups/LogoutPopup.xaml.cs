/*
 * A popup page whose content comes entirely from its build-time compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Pages;

namespace WelvaDex.App.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogoutPopup : PopupPage
    {
        public LogoutPopup()
        {
            // Builds the XAML-declared content; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
