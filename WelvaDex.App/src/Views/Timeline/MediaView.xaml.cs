/*
 * Timeline cell view whose layout comes from compiled XAML, typed to MessageViewModel through its
 * generic base.
 */
using WelvaDex.App.ViewModels.Timeline;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Views.Timeline
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MediaView : BaseViewCell<MessageViewModel>
    {
        public MediaView()
        {
            // Builds the XAML-defined layout; named elements stay null until this call returns.
            InitializeComponent();
        }
    }
}
