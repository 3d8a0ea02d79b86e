/*
 * A Xamarin.Forms content page whose whole layout comes from its paired XAML, which the attribute
 * compiles at build time.
 */
using WelvaDex.Core.Translate;
using WelvaDex.Core.UI.Controls;
using WelvaDex.Core.UI.Controls.Fonts;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Grid = Xamarin.Forms.Grid;

namespace WelvaDex.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoConnectionPage : ContentPage
    {
        public NoConnectionPage()
        {
            // Must run first, because elements named in the XAML stay null until this call builds
            // them.
            InitializeComponent();
        }
    }

}
