/*
 * Pairs a ViewCell with its build-time compiled XAML layout, which the constructor loads.
 */
using WelvaDex.App.ViewModels.Timeline;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Views.Timeline
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogView : ViewCell
    {
        public LogView()
        {
            InitializeComponent();
        }
    }
}
