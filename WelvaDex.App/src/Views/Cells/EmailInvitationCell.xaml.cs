/*
 * A Xamarin.Forms list cell whose content comes from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Views.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmailInvitationCell : ViewCell
    {
        public EmailInvitationCell()
        {
            // Builds the XAML-defined content; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
