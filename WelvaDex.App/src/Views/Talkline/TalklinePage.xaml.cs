/*
 * Code-behind for a XAML-compiled page that passes the static TalklineViewModel.Current instance
 * to its base page and titles itself Talkline.
 */
using WelvaDex.App.ViewModels.Talkline;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Views.Talkline
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TalklinePage : ViewModelBasePage<TalklineViewModel>
    {
        public TalklinePage() : base(TalklineViewModel.Current)
        {
            Title = "Talkline";
            InitializeComponent();
        }
    }
}
