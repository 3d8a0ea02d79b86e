/*
 * Popup page whose progress bar callers fill by passing a value to setProgressValue; the value
 * goes straight to the bar with no clamping or conversion.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApplyingCommandPopup : PopupPage
    {
        public ApplyingCommandPopup ()
        {
            InitializeComponent ();
        }

        public void setProgressValue (double value)
        {
            progress.Progress = value;
        }
    }
}
