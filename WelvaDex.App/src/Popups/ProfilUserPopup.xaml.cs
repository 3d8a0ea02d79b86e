/*
 * Popup that hands its view model to the base popup at construction and then builds its compiled
 * XAML layout.
 */
using WelvaDex.App.ViewModels.Popups;

using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilUserPopup : ViewModelBasePopup<ProfilUserViewModel>
    {
        /// <summary>
        /// Only for previewer
        /// </summary>
        [global::System.Obsolete("Only for previewer", false)]
        public ProfilUserPopup() : this(null)
        {
        }

        /// <summary>
        /// The previewer constructor routes here with a null view model.
        /// </summary>
        public ProfilUserPopup(ProfilUserViewModel viewModel) : base(viewModel)
        {
            // Builds the XAML-declared elements after the base constructor has run.
            InitializeComponent();
        }
    }
}
