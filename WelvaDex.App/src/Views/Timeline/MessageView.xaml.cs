/*
 * Resizes a message cell on the main thread whenever any property of its view model changes,
 * subscribing once when the first non-null binding context arrives.
 */
using System.ComponentModel;
using WelvaDex.App.ViewModels.Timeline;
using WelvaDex.Core.Utils.Device;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Views.Timeline
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageView : BaseViewCell<MessageViewModel>
    {
        /// <summary>
        /// Stays true after the first subscription, so later binding-context changes never attach
        /// the handler again.
        /// </summary>
        private bool setted;

        public MessageView()
        {
            InitializeComponent();

            BindingContextChanged += (sender, e) =>
            {
                if (BindingContext == null || setted)
                    return;

                setted = true;
                ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            };
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // ForceUpdateSize is handed to the main thread rather than called on the raising
            // thread.
            ThreadManagerFactory.ExecuteOnMainThread(ForceUpdateSize);
        }
    }
}
