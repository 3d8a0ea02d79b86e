/*
 * Popup code-behind that hands its view model to the base popup class, exposes its XAML-defined
 * editor and focuses that editor when the popup appears.
 */
using System;
using System.ComponentModel;
using WelvaDex.Core.UI.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelvaDex.App.ViewModels.Timeline;
using System.Threading.Tasks;

namespace WelvaDex.App.Popups.Timeline
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditMessagePopup : ViewModelBasePopup<EditMessageViewModel>
    {
        /// <summary>
        /// Gives outside code access to the editor control that the XAML names.
        /// </summary>
        public PlaceholderEditor Editor => editor;

        [Obsolete("Only for Xamarin preview", false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public EditMessagePopup() : this(null)
        {
        }

        public EditMessagePopup(EditMessageViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
        }

        protected override async Task OnAppearingPopup()
        {
            await base.OnAppearingPopup();
            
            // Focus is requested only after the base appearing work has finished.
            editor.Focus();
        }
    }
}
