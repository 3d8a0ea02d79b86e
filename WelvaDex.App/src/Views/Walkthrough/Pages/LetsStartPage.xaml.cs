/*
 * Code-behind for the walkthrough's start page, typed to LetsStartViewModel through its base view;
 * the constructor only loads the XAML-defined layout.
 */
using WelvaDex.App.ViewModels.Walkthrough.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Views.Walkthrough.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LetsStartPage : ViewModelBaseView<LetsStartViewModel>
    {
        public LetsStartPage()
        {
            InitializeComponent();
        }
    }
}
