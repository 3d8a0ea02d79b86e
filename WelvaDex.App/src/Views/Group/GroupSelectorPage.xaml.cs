/*
 * Shows groups as tiles with no navigation bar, copying the back-navigation flag from the given
 * options into the view model.
 */
using WelvaDex.App.ViewModels.Group;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Views.Group
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupSelectorPage : ViewModelBasePage<GroupCollectionViewModel>
    {
        internal Messaging.Group.OpenGroupSelectorOptions options;

        /// <summary>
        /// With no arguments, a default options instance is used.
        /// </summary>
        public GroupSelectorPage():this(new Messaging.Group.OpenGroupSelectorOptions())
        {
        }

        public GroupSelectorPage(Messaging.Group.OpenGroupSelectorOptions options)
        {
            this.options = options;
            // Reads options directly, so a null options argument throws here.
            ViewModel.CanGoBack = options.CanGoBack;

            InitializeComponent();

            // Set after InitializeComponent, because grid is only assigned there.
            grid.ItemTemplate = typeof(Cells.Group.GroupTileTemplate);

            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
