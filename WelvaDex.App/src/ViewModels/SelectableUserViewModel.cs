/*
 * Adds a toggleable selection flag to AvailableUserViewModel and reports each toggle to an
 * optional callback.
 */
using System;
using System.Windows.Input;

using Xamarin.Forms;

namespace WelvaDex.App.ViewModels
{

    public class SelectableUserViewModel : AvailableUserViewModel
    {


        private bool selected;
        public bool Selected
        {
            get => selected;
            set
            {
                SetProperty(ref selected, value);
            }
        }


        private ICommand selectCommand;
        public System.Action<bool> OnSelect
        {
            get;
            set;
        }
        /// <summary>
        /// Flips Selected first, then passes the new value to OnSelect, so a callback that reads
        /// Selected sees the updated state; a null OnSelect is skipped.
        /// </summary>
        public ICommand SelectCommand => selectCommand ?? (selectCommand = new Command(() =>
                                          {
                                              Selected = !Selected;
                                              OnSelect?.Invoke(Selected);
                                          }));

    }
}
