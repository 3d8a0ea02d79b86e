/*
 * Code-behind for a walkthrough page whose XAML is compiled at build time, typed over
 * BasePageViewModel.
 */
using WelvaDex.App.ViewModels.Walkthrough.Pages;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Views.Walkthrough.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenericView : ViewModelBaseView<BasePageViewModel>
    {
        public GenericView()
        {
            // Creates the controls declared in the paired XAML; named elements are null until this
            // runs.
            this.InitializeComponent();
        }
    }
}
