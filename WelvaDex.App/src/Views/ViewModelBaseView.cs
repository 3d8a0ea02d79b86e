/*
 * ContentView base that binds to a TViewModel, supplied or created with its parameterless
 * constructor, and registers itself as its parent. Unlike the page and cell bases, it starts
 * initialization from its constructor rather than on appearing: InitViewModel is launched on a
 * background task and AfterInitialize is called before the constructor returns.
 */
using WelvaDex.App.ViewModels;
using WelvaDex.Core.Extensions;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace WelvaDex.App.Views
{
    public class ViewModelBaseView<TViewModel> : ContentView
        where TViewModel : ViewModelBase
    {
        private bool initialized;
        public TViewModel ViewModel
        {
            get => BindingContext as TViewModel;
            set => BindingContext = value;
        }

        protected ViewModelBaseView() : this(default(TViewModel))
        {
        }

        protected ViewModelBaseView(TViewModel viewModel)
        {
            var model = viewModel;
            if (viewModel == null)
                model = Activator.CreateInstance<TViewModel>();
            BindingContext = model;
            ViewModel.AssignParent(this);
            if (initialized)
                return;
            initialized = true;
            Init();
        }

        protected void Init()
        {
            Task.Run(async () => await ViewModel.InitViewModel());
            AfterInitialize();
        }

        /// <summary>
        /// Overrides run inside the base constructor, before the derived constructor's body has
        /// executed.
        /// </summary>
        protected virtual void AfterInitialize()
        {

        }

        ~ViewModelBaseView()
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
