/*
 * Xamarin.Forms list cell whose content comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Views.Cells.Chat
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DayHeaderCell : ViewCell
    {
        public DayHeaderCell()
        {
            // Without this call, the cell has no XAML-defined content.
            InitializeComponent();
        }
    }
}
