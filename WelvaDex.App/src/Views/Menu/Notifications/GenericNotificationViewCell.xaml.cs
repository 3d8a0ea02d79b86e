using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Views.Menu.Notifications
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenericNotificationViewCell : ViewCell
    {
        /// <summary>
        /// Row of the notification list; a tap opens the notification, the icons mark it read or
        /// clear it.
        /// </summary>
        public GenericNotificationViewCell()
        {
            InitializeComponent();
        }
    }
}
