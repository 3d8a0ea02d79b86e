/*
 * A Xamarin.Forms walkthrough page typed to its view model through its generic base class.
 */
namespace WelvaDex.App.Views.Walkthrough.Pages {
	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class CapturePage : ViewModelBaseView<WelvaDex.App.ViewModels.Walkthrough.Pages.CapturePageViewModel> {
		public CapturePage() {
			// Builds the controls declared in this page's XAML, which is compiled at build time.
			InitializeComponent();
		}
	}
}
