/*
 * Code-behind for a popup page tied to a PropositionViewModel, which the constructor passes to the
 * generic base popup before building the XAML layout.
 */
using System;
using System.ComponentModel;

using WelvaDex.App.ViewModels.Talkline;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.TizenSpecific;
using WelvaDex.Core;
using WelvaDex.Core.Utils;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Converters.TypeConverters;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Animations.Base;
using Microsoft.AppCenter.Crashes;

namespace WelvaDex.App.Popups.Talkline
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CaptureAlternativesPopup : ViewModelBasePopup<PropositionViewModel>
    {
        /// <summary>
        /// Used only by preview tooling and hidden from editor completion; it chains to the main
        /// constructor with a new, empty view model.
        /// </summary>
        [Obsolete("Only for preview")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public CaptureAlternativesPopup() : this(new PropositionViewModel()) { }

        public CaptureAlternativesPopup(PropositionViewModel viewModel) : base(viewModel)
        {
            // Builds the controls declared in the XAML, which the class attribute compiles at
            // build time; the base constructor has already run with the view model.
            InitializeComponent();
        }
    }
}
