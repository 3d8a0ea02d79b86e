using WelvaDex.App.Services.Interfaces;
using WelvaDex.App.Views.Login;
using WelvaDex.Core.Extensions;
using WelvaDex.Core.Utils;
using System;
using System.Threading.Tasks;

namespace WelvaDex.App.ViewModels.Popups
{
    /// <summary>
    /// Checks every 2 seconds whether the e-mail is confirmed, then signs the user in and reloads
    /// the app.
    /// </summary>
    public class WaitingForMailValidationPopupViewModel : ViewModelBase
    {
        private AppTimer checkTimer;

        /// <summary>
        /// Email of the upper confirming its mail
        /// </summary>
        private string upperEmail;

        /// <summary>
        /// Password of the upper confirming its mail
        /// </summary>
        private string upperPassword;

        private bool validated;
        private bool waiting;
        private bool processing;

        /// <summary>
        /// Gets or sets a boolean value indicating if the email has been validated
        /// </summary>
        public bool Validated
        {
            get => validated;
            set => SetProperty(ref validated, value);
        }

        /// <summary>
        /// Gets or sets a value indicating if the popup is waiting for the email validation
        /// </summary>
        public bool Waiting
        {
            get => waiting;
            set => SetProperty(ref waiting, value);
        }

        /// <summary>
        /// Gets or sets a value indicating if the popup is processing asking validation
        /// </summary>
        public bool Processing
        {
            get => processing;
            set => SetProperty(ref processing, value);
        }

        public WaitingForMailValidationPopupViewModel(string email, string password)
        {
            upperEmail = email;
            upperPassword = password;

            Waiting = true;

            // The timer does not await the callback, so a check can overlap the next tick; errors in
            // it are caught here.
            checkTimer = new AppTimer(TimeSpan.FromMilliseconds(2000), async () =>
            {
                try
                {
                    await CheckActionAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    // A failed sign-in is tried again on the next ticks.
                    if (!Waiting)
                    {
                        Waiting = true;
                        checkTimer.Start();
                    }
                }
            }, true);
        }

        public override async Task InitViewModel()
        {
            // Checking runs only while the view is initialised and stops when it is uninitialised.
            checkTimer?.Start();

            await Task.FromResult(true);
        }

        public override async Task UnInitViewModel()
        {
            checkTimer?.Stop();

            await Task.FromResult(true);
        }

        private async Task CheckActionAsync()
        {
            var mailConfirmed = await TryToCheckEmailAsync().ConfigureAwait(false);
            if (!mailConfirmed) return;

            // Stopped before signing in so later ticks do not repeat authentication.
            checkTimer.Stop();

            Waiting = false;

            await Services.Factory.Instantiate<IUserService>().AuthenticateUserAsync(upperEmail, upperPassword);

            await Services.Factory.Instantiate<IUpperService>().InitializeAccount();

            // Short pause of 750 ms before the popup closes.
            await Task.Delay(TimeSpan.FromMilliseconds(750));

            await CurrentNavigation.PopPopupOnMainThreadAsync();
            
            // Replaces the whole main page, so no earlier navigation remains.
            Xamarin.Forms.Application.Current.SetMainPage(new ReconnectUser(true));
        }

        private async Task<bool> TryToCheckEmailAsync()
        {
            // Processing is cleared whether the check succeeds or throws.
            Processing = true;
            try
            {
                return await Services.Factory.Instantiate<IUserService>().IsMailConfirmedAsync(this.upperEmail);
            }
            finally
            {
                Processing = false;
            }
        }
    }
}
