/*
 * Popup that hands an ImageSelectorPopupViewModel to its generic base class and loads its controls
 * from compiled XAML.
 */
using System;
using WelvaDex.App.ViewModels.Popups;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PictureSelectorPopup : ViewModelBasePopup<ImageSelectorPopupViewModel>
    {
        /// <summary>
        /// Chains to the main constructor with a null view model; the non-error Obsolete flag only
        /// warns callers.
        /// </summary>
        [Obsolete("Only for previewer", false)]
        public PictureSelectorPopup() : this(null)
        {
        }

        public PictureSelectorPopup(ImageSelectorPopupViewModel viewModel) : base(viewModel)
        {
            // Builds the XAML-declared controls after the base constructor has received the view
            // model.
            InitializeComponent();
        }
    }
}
