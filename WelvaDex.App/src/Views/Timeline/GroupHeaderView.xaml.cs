/*
 * Code-behind for a ViewCell whose layout is compiled from XAML at build time and loaded on
 * construction.
 */
using WelvaDex.App.ViewModels.Timeline;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Views.Timeline
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupHeaderView : ViewCell
    {
        public GroupHeaderView()
        {
            InitializeComponent();
        }
    }
}
