/*
 * Popup page whose XAML-defined animation, named anim, is played each time the popup appears.
 */
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelvaDex.App;
using WelvaDex.Core.Translate;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.PlatformConfiguration;
using FFImageLoading.Forms;
using Rg.Plugins.Popup.Pages;
using WelvaDex.Core.UI.Controls;
namespace WelvaDex.App.Popups.Talkline
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class SpeechConnexionInitializingPopup : PopupPage
	{	
		public SpeechConnexionInitializingPopup()
		{
			// Builds the XAML tree and assigns the anim field, which OnAppearing needs.
			InitializeComponent ();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Called on every appearance rather than once in the constructor, so the animation
			// plays each time the popup is shown.
			anim.Play();
		}
	}
}
