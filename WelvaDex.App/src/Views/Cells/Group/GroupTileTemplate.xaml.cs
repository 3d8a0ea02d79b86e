using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Views.Cells.Group
{
    /// <summary>
    /// Tile of the group selector grid for one group: its picture and name; a tap selects it.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupTileTemplate : ContentView
    {
        public GroupTileTemplate()
        {
            InitializeComponent();
        }
    }
}
