/*
 * Loads more timeline entries when this placeholder cell appears, passing its view model's page
 * number to the timeline page reached through the app's menu and navigation pages.
 */
using WelvaDex.App.ViewModels.Timeline;
using WelvaDex.App.Views.Menu;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Views.Timeline
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NextPageView : ViewCell
	{
		public NextPageView()
		{
			InitializeComponent();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Each early return skips loading when the binding context, main page or current page
			// is of another type.
			if (!(this.BindingContext is NextPageTimelineEntryViewModel viewmodel))
			{
				return;
			}
			if (!(Application.Current.MainPage is LeftMenuMasterDetailPage mainPage))
			{
				return;
			}

			if (!(((mainPage.Detail as TalklineMasterDetailPage).Detail as NavigationPage).CurrentPage is TimelinePage page))
			{
				return;
			}

            page.ViewModel.LoadNextPage(viewmodel.PageNumber);
		}
	}

}
