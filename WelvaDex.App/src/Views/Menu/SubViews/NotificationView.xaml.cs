/*
 * Code-behind for a compiled XAML view whose generic base is typed to NotificationsViewModel.
 */
using WelvaDex.App.ViewModels.Menu;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Views.Menu.SubViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NotificationView : ViewModelBaseView<NotificationsViewModel>
	{
		public NotificationView ()
		{
			// Builds the controls declared in the paired XAML markup; must run before they are
			// used.
			InitializeComponent ();
		}
	}
}
