/*
 * Defines a popup page typed to FeedbackViewModel through its generic base class; the constructor
 * only runs the base setup and then builds the page's content.
 */
using WelvaDex.App.ViewModels;
using WelvaDex.Core.Utils;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeedbackPopup : ViewModelBasePopup<FeedbackViewModel>
    {
        #region Methods
        /// <summary>
        /// Initializes a new <see cref="FeedbackPopup"/> class
        /// </summary>
        public FeedbackPopup()
            : base()
        {
            // Creates the controls declared in the paired XAML file, which the XamlCompilation
            // attribute compiles at build time instead of parsing at runtime.
            InitializeComponent();
        }
        #endregion
    }
}
