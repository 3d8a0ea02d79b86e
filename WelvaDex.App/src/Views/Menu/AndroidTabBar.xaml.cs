/*
 * A ContentView whose XAML is compiled at build time and loaded by its constructor.
 */
namespace WelvaDex.App.Views.Menu {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class AndroidTabBar : global::Xamarin.Forms.ContentView {
        
        public AndroidTabBar() {
            // Builds the controls declared in the XAML; without this call the view would show
            // nothing.
            this.InitializeComponent();
        }
    }
}
