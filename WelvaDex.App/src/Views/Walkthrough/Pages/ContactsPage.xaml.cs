/*
 * Code-behind for a walkthrough page that derives from ViewModelBaseView with
 * ContactsPageViewModel as its type argument and only loads its build-time-compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelvaDex.App.ViewModels.Walkthrough.Pages;
using WelvaDex.App.Views;
using WelvaDex.Core.Translate;

namespace WelvaDex.App.Views.Walkthrough.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactsPage : ViewModelBaseView<ContactsPageViewModel>
    {
        public ContactsPage()
        {
            // Creates the controls declared in the XAML; x:Name fields stay null until this runs.
            InitializeComponent();
        }
    }
}
