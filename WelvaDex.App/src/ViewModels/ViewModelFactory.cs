/*
 * Creates a view model through its public parameterless constructor, which TViewModel must have.
 */
using System;

namespace WelvaDex.App.ViewModels
{
    public static class ViewModelFactory<TViewModel>
        where TViewModel : ViewModelBase
    {
        public static TViewModel CreateInstance()
        {
            return Activator.CreateInstance<TViewModel>();
        }
    }
}
