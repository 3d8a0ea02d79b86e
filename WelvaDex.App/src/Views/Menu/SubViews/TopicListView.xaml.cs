/*
 * Code-behind for a compiled XAML view typed on TopicListViewModel, whose constructor only loads
 * the markup.
 */
using WelvaDex.App.ViewModels.Menu;
using WelvaDex.Core.UI.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Views.Menu.SubViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TopicListView : ViewModelBaseView<TopicListViewModel>
    {
        public TopicListView()
        {
            // Builds the XAML element tree; named elements stay null before this call.
            InitializeComponent();
        }
    }
}
