/*
 * Login page that asks its view model to reconnect the user whenever the page appears, and again
 * when retry is tapped. Constructors and the notification factory set view model state before the
 * page is shown, so that state is in place when the reconnect starts.
 */
using System;
using WelvaDex.App.ViewModels.Login;
using WelvaDex.Core.Utils.Device;
using WelvaDex.Core.Utils.Notifications.Data;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelvaDex.App.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReconnectUser : ViewModelBasePage<ReconnectUserViewModel>
    {
        public ReconnectUser(ReconnectUserViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
        }

        public ReconnectUser() : this(null)
        {
        }

        public ReconnectUser(bool fromFirstConnection) : this()
        {
            // Set after the chained constructor returns, so the flag is ready before OnAppearing
            // triggers the reconnect.
            ViewModel.IsFromFirstConnection = fromFirstConnection;
        }

        public static ReconnectUser FromNotificationData(TalsaVexData notificationData)
        {
            // The nested ViewModel initializer sets FromNotificationData on the view model the
            // constructor already holds; it does not replace that view model.
            return new ReconnectUser()
            {
                ViewModel =
                {
                    FromNotificationData = notificationData
                }
            };
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so returning to this page starts another reconnect
            // attempt.
            ThreadManagerFactory.ExecuteOnMainThread(async () => { await ViewModel.ReconnectUser(); });
        }

        /// <summary>
        /// Retry makes the same reconnect call as OnAppearing.
        /// </summary>
        async void OnRetryClicked(object sender, EventArgs e) => await ViewModel.ReconnectUser();
    }
}
