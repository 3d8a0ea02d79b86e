/*
 * Code-behind for a list cell whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Views.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectableContactViewCell : ViewCell
    {
        public SelectableContactViewCell()
        {
            // Builds the cell's views from its XAML markup, so it must run during construction.
            InitializeComponent();
        }
    }
}
