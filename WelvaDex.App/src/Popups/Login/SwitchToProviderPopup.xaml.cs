/*
 * Code-behind for a compiled-XAML popup page typed to MustUseExternalProviderViewModel, whose view
 * model is supplied by the caller.
 */
using System;
using System.ComponentModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Enums;

namespace WelvaDex.App.Popups.Login
{
    using ViewModels;
    using ViewModels.Popups;


    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SwitchToProviderPopup : ViewModelBasePopup<MustUseExternalProviderViewModel>
    {
        /// <summary>
        /// This constructor passes no view model and skips InitializeComponent, so the XAML layout
        /// is not loaded; the attributes make callers get a compiler warning and hide it from
        /// editor completion.
        /// </summary>
        [Obsolete("Only for Xamarin Preview")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SwitchToProviderPopup()
        { }

        /// <summary>
        /// The caller's view model goes to the base before the XAML is loaded.
        /// </summary>
        public SwitchToProviderPopup(MustUseExternalProviderViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
        }

    }
}
