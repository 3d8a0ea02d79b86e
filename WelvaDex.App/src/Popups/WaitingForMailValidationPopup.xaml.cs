/*
 * Popup page that builds a WaitingForMailValidationPopupViewModel from an email and password and
 * hands it to the generic popup base before loading its compiled XAML.
 */
using System.ComponentModel;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelvaDex.App.ViewModels.Popups;

namespace WelvaDex.App.Popups
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WaitingForMailValidationPopup : ViewModelBasePopup<WaitingForMailValidationPopupViewModel>
	{
		/// <summary>
		/// Hidden from code completion; chains with null email and password, so the view model gets
		/// nulls.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public WaitingForMailValidationPopup () : this(null, null)
		{
		}

        public WaitingForMailValidationPopup(string email, string password) : base(new WaitingForMailValidationPopupViewModel(email, password))
		{
			InitializeComponent ();
		}
    }
}
