/*
 * A Xamarin.Forms list cell whose whole layout is declared in its XAML, compiled at build time.
 */
using WelvaDex.App.ViewModels;
using WelvaDex.App.ViewModels.Timeline;
using WelvaDex.Core.UI.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Views.Cells.Chat
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SendedMessageCell : ViewCell
    {
        public SendedMessageCell()
        {
            // Loads the XAML-declared views into this cell; without this call the cell shows no
            // content.
            InitializeComponent();
        }
    }
}
