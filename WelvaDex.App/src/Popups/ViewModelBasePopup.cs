/*
 * Generic popup base that binds a view model, tells it which popup is its parent, and starts its
 * initialization only on the first appearance; every appearance then runs the overridable
 * OnAppearingPopup hook.
 */
using System;
using System.Threading.Tasks;
using WelvaDex.App.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Popups
{
    public partial class ViewModelBasePopup<TViewModel> : PopupPage where TViewModel : ViewModelBase
    {
        /// <summary>
        /// Set on the first OnAppearing so Init runs once per popup instance, even if the popup is
        /// shown again.
        /// </summary>
        private bool initialized;

        public TViewModel ViewModel
        {
            get => BindingContext as TViewModel;
            set => BindingContext = value;
        }

        /// <summary>
        /// TViewModel is a reference type, so this passes null and the other constructor creates
        /// the view model.
        /// </summary>
        protected ViewModelBasePopup() : this(default(TViewModel))
        {
            // Conmtructor por default.
        }

        protected ViewModelBasePopup(TViewModel viewModel)
        {
            // Activator.CreateInstance throws if TViewModel has no public parameterless
            // constructor.
            BindingContext = viewModel ?? Activator.CreateInstance<TViewModel>();
            ViewModel.AssignParent(this);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (!initialized)
            {
                initialized = true;
                Init(ViewModel);
            }

            // The hook's task is not awaited, so OnAppearing returns before it completes.
            OnAppearingPopup().ConfigureAwait(false);
        }

        protected void Init(TViewModel viewModel)
        {
            // As on pages, InitViewModel runs on the thread pool and is not awaited.
            Task.Run(async () => await viewModel.InitViewModel());
        }

        protected virtual async Task OnAppearingPopup()
        {
            await Task.FromResult(true);
        }
    }
}
