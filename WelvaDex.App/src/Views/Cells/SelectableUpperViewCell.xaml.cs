/*
 * Code-behind for a list cell whose layout comes from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Views.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectableUpperViewCell : ViewCell
    {
		public SelectableUpperViewCell()
		{
			// Loads the XAML-declared content; without this call the cell has no view.
			InitializeComponent();
		}
    }
}
