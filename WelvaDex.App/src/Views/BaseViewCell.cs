/*
 * Base ViewCell that binds itself to a view model of type TViewModel, creating one with its
 * parameterless constructor when none is given. On the first OnAppearing it starts the view
 * model's InitViewModel on a background task without waiting for it, then calls the
 * AfterInitialize hook. The finalizer schedules UnInitViewModel in the same fire-and-forget way.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using WelvaDex.App.ViewModels;
using WelvaDex.Core.Extensions;
using Xamarin.Forms;

namespace WelvaDex.App.Views
{
    public class BaseViewCell<TViewModel> : ViewCell
        where TViewModel : ViewModelBase
    {
        private bool initialized;
        public TViewModel ViewModel
        {
            get => BindingContext as TViewModel;
            set => BindingContext = value;
        }
        public BaseViewCell() : this(default(TViewModel))
        {
        }

        public BaseViewCell(TViewModel viewModel)
        {
            var model = viewModel;
            if (viewModel == null)
                model = Activator.CreateInstance<TViewModel>();
            BindingContext = model;
            ViewModel.AssignParent(View);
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
            Task.Run(async () => await ViewModel.InitViewModel());
            // AfterInitialize runs right after the task is started, so it cannot rely on
            // InitViewModel having finished.
            AfterInitialize();
        }

        protected virtual void AfterInitialize()
        {

        }

        ~BaseViewCell()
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
