using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Views.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlternativeCell : ViewCell
    {
        /// <summary>
        /// Row of the capture alternatives list; a tap posts the alternative's phrase.
        /// </summary>
        public AlternativeCell()
        {
            InitializeComponent();
        }
    }
}
