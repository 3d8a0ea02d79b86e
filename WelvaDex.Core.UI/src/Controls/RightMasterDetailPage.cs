/*
 * Master-detail page that hides the navigation bar when hosted in a NavigationPage.
 */
using Xamarin.Forms;

namespace WelvaDex.Core.UI.Controls
{
    public class RightMasterDetailPage : MasterDetailPage
    {
        public RightMasterDetailPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
