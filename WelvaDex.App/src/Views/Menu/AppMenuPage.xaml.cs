/*
 * Sets up the menu page for LeftMenuViewModel from its compiled XAML, adding a tab bar on Android
 * only.
 */
using WelvaDex.App.ViewModels.Menu;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Views.Menu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppMenuPage : ViewModelBasePage<LeftMenuViewModel>
    {
        public AppMenuPage()
        {
            // Must run first, since it assigns globalGrid, which the Android branch uses.
            InitializeComponent();

            if (Device.RuntimePlatform == "Android")
            {
                AndroidTabBar tabBar = new AndroidTabBar();
                // Puts the tab bar in column 0, row 2 of the grid.
                globalGrid.Children.Add(tabBar, 0, 2);
            }

            this.Title = "Menu";
        }
    }
}
