namespace WelvaDex.App.Views.Profile {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class UserProfilePage : ViewModelBasePage<WelvaDex.App.ViewModels.Profile.UserProfileViewModel> {
        
        /// <summary>
        /// Builds its own view model through the base; the page is shown modally without a
        /// navigation bar.
        /// </summary>
        public UserProfilePage() {
            this.InitializeComponent();
        }

        async void OnSaveSummaryClicked(object sender, System.EventArgs e) => await ViewModel.SaveSummary();
    }
}
