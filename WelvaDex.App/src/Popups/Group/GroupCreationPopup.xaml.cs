/*
 * Code-behind for a compiled-XAML popup page typed to GroupCreationViewModel, where both
 * constructors end up handing a view model to the base popup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations;

namespace WelvaDex.App.Popups.Group
{
    using ViewModels.Group;
    using WelvaDex.Core.UI;


    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupCreationPopup : ViewModelBasePopup<GroupCreationViewModel>
    {
        /// <summary>
        /// With no argument, a fresh view model is created and passed to the other constructor.
        /// </summary>
        public GroupCreationPopup() : this(new GroupCreationViewModel())
        { }

        public GroupCreationPopup(GroupCreationViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
        }
    }
}
