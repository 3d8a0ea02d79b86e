/*
 * Popup page built around a view model created from the given email address, exposing its two
 * XAML-defined buttons as public read-only properties.
 */
using WelvaDex.App.ViewModels.Popups.Login;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Popups.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotValidatedEmailPopup : ViewModelBasePopup<NotValidatedEmailPopupViewModel>
    {
		public Button SendBackButton { 
			get { 
				return sendBackButton; 
			} 
		}

		public Button CancelButton { 
			get { 
				return cancelButton; 
			} 
		}

		public NotValidatedEmailPopup(string email) : base(new NotValidatedEmailPopupViewModel(email))
        {
            // Until this runs, the generated button fields are unset, so SendBackButton and
            // CancelButton would return null.
            InitializeComponent();
        }


    }
}
