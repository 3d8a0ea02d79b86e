/*
 * Walkthrough page view whose generic base is typed on the group creation view model, with
 * build-time-compiled XAML.
 */
using WelvaDex.App.ViewModels.Walkthrough.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Views.Walkthrough.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupPage : ViewModelBaseView<GroupCreationPageViewModel>
    {
        public GroupPage()
        {
            // Builds the XAML layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
