/*
 * Code-behind for a Xamarin.Forms list cell whose layout comes from compiled XAML.
 */
namespace WelvaDex.App.Views.Cells
{
    using WelvaDex.App.ViewModels.Chat;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;


    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocatedUpperViewCell : ViewCell
    {
        public LocatedUpperViewCell()
        {
            // Builds the cell's XAML-declared content; without this call the cell shows nothing.
            InitializeComponent();
        }
    }
}
