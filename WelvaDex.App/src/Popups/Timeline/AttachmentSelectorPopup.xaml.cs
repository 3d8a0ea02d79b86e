/*
 * Code-behind for a compiled XAML popup whose generic base class is given the attachment selector
 * view model type.
 */
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Popups.Timeline
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttachmentSelectorPopup : ViewModelBasePopup<ViewModels.Timeline.AttachmentSelectorPopupViewModel>
    {
        public AttachmentSelectorPopup()
        {
            // Loads the controls declared in the XAML, so named elements exist only after this
            // call.
            InitializeComponent();
        }
    }
}
