using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Popups.Group
{
    /// <summary>
    /// Wait popup shown while the current group is switched; the code doing the switch pops it.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpeedSwitchPopup : PopupPage
    {
        public SpeedSwitchPopup()
        {
            InitializeComponent();
        }
    }
}
