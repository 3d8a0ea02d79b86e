/*
 * Abstract ContentPage base that binds to a TViewModel, supplied or created with its parameterless
 * constructor, and registers itself as that view model's parent. It defaults to a white background
 * and, on iOS, keeps content in the safe area and never shows large titles. The first OnAppearing
 * starts InitViewModel on a background task and calls AfterInitialize, later appearances do
 * nothing, and the finalizer schedules UnInitViewModel.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using WelvaDex.App.ViewModels;
using WelvaDex.Core.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Page = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace WelvaDex.App.Views
{
    public abstract class ViewModelBasePage<TViewModel> : ContentPage
        where TViewModel : ViewModelBase
    {
        /// <summary>
        /// Set on the first OnAppearing, so returning to the page later does not initialize the
        /// view model a second time.
        /// </summary>
        private bool initialized;
        public TViewModel ViewModel
        {
            get => BindingContext as TViewModel;
            set => BindingContext = value;
        }

        protected ViewModelBasePage() : this(default(TViewModel))
        {
        }

        protected ViewModelBasePage(TViewModel viewModel)
        {
            BackgroundColor = Color.White;
            var model = viewModel;
            if (viewModel == null)
                model = Activator.CreateInstance<TViewModel>();
            BindingContext = model;
            ViewModel.AssignParent(this);
            this.On<iOS>().SetUseSafeArea(true).SetLargeTitleDisplay(LargeTitleDisplayMode.Never);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (initialized)
                return;
            initialized = true;
            Init();
        }

        protected void Init()
        {
            // The task is not awaited, so AfterInitialize and the rest of OnAppearing run while
            // InitViewModel may still be in progress.
            Task.Run(async () => await ViewModel.InitViewModel());
            AfterInitialize();
        }

        protected virtual void AfterInitialize()
        {

        }

        ~ViewModelBasePage()
        {
            try
            {
                Task.Run(async () => await ViewModel?.UnInitViewModel());
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception > " + e.Message);
                Trace.WriteLine(e.StackTrace);
            }
        }
    }
}
