/*
 * Code-behind for a group details page that hands a GroupDetailViewModel to ViewModelBasePage,
 * then loads its compiled XAML.
 */
using WelvaDex.App.ViewModels.Group;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Views.Group
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupDetails : ViewModelBasePage<GroupDetailViewModel>
    {
        /// <summary>
        /// Chains to the other constructor with a null view model.
        /// </summary>
        public GroupDetails()
            : this(null)
        { }

        public GroupDetails(GroupDetailViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();
        }
    }
}
