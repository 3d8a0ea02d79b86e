/*
 * A Xamarin.Forms view cell whose layout is loaded from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Views.Cells
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class UserViewCell : ViewCell
	{
        public UserViewCell ()
		{
			// Builds the XAML-declared child views, which do not exist before this call.
			InitializeComponent ();
		}
    }
}
