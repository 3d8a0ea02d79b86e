/*
 * A Xamarin.Forms list cell whose layout comes from its companion XAML, compiled at build time.
 */
using WelvaDex.App.ViewModels.Timeline;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Views.Cells.Chat
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceivedMessageCell : ViewCell
    {
        public ReceivedMessageCell()
        {
            // Builds the XAML-declared children, so it must run before any code uses them.
            InitializeComponent();
        }
    }
}
