/*
 * Code-behind for a ViewCell whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Views.Cells
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TopicViewCell : ViewCell
	{
		public TopicViewCell()
		{
			// Builds the XAML-declared cell content.
			InitializeComponent();
		}
	}
}
