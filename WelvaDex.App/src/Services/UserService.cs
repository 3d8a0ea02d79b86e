/*
 * Wraps the auth service for account checks, registration, sign-in, reconnection, token refresh
 * and logout, and keeps the app-wide session in step. Both sign-in paths get a token from the auth
 * service and pass it to InitSession, which fills the session with the token, the user, a speech
 * token and the notification badge count. Password sign-in also stores the email and password in
 * LastRun, and TryReconnectUserAsync and RefreshTokenAsync read them back to sign in again.
 * LogoutAsync runs its cleanup behind a popup that is closed even when cleanup fails.
 */
using System;
using System.Threading.Tasks;
using WelvaDex.Core;
using WelvaDex.Data.Source;
using WelvaDex.Data.Models.Auth;
using WelvaDex.Core.Utils.Auth;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.App.Popups;
using WelvaDex.App.Caching;
using Xamarin.Forms;
using WelvaDex.Core.Utils.Device;
using WelvaDex.Core.Extensions;
using WelvaDex.App.Views.Login;

namespace WelvaDex.App.Services
{
    public class UserService : ServiceBase<IAuthService>, IUserService
    {
        public async Task<bool> IsMailConfirmedAsync(string email)
        {
            return await service.IsMailConfirmed(email);
        }

        public async Task<bool> RegisterAccountAsync (string email, string firstName, string lastName, string password)
        {
            return await service.RegisterAccount(email, firstName, lastName, password);
        }

        public async Task<UserRegistrationStatus> GetRegistrationStatusAsync (string email)
        {
            return await service.IsUserRegisteredAsync (email).ConfigureAwait(false);
        }

        public async Task AuthenticateUserAsync (string email, string password)
        {
            TokenResponse authResult = await service.TryAuthorizeAsync (email, password);
            await InitSession (authResult);
            // Reached only after InitSession succeeds, so credentials that fail to authorize or to
            // load user info are never stored.
            Core.Application.Current.LastRun.PersistCurrentUserCredentials(email, password);
        }

        public async Task AuthenticateUserFromExternalProviderAsync (string token, SignInProvider provider)
        {
            TokenResponse authResult = await service.TryAuthorizeFromExternalProvider (token, provider);
            // No credentials are stored here, so TryReconnectUserAsync cannot reuse this sign-in;
            // reconnecting needs the provider token again through
            // TryReconnectUserFromExternalProvider.
            await InitSession (authResult);
        }

        private async Task InitSession (TokenResponse authResult)
        {
            // Marks the point from which the session counts as usable: an error before the user is
            // set is rethrown, while an error from the speech token or badge steps is swallowed,
            // so a failed notification count still leaves the user signed in.
            bool sessionReady = false;
            try
            {
                Core.Application.Current.Session.SetAuthorizationValues (authResult.Token, authResult.ExpirationDate);
                var user = await service.GetUserInfosAsync(authResult.Token);
                Core.Application.Current.Session.SetUser(user);
                sessionReady = true;
                var speechAPIToken = await service.GetBingSpeechAPI(authResult.Token);
                Core.Application.Current.Session.SetBingAPIToken(speechAPIToken);
                var notificationService = new NotificationService();
                var unreadCount = await notificationService.GetUnreadNotificationCountAsync();
                DeviceInfosFactory.Instance.SetBadgeCount(unreadCount);
            }
            catch (Exception ex)
            {
                ex.ToString();
                if (!sessionReady)
                    throw;
            }
        }

        public async Task<bool> TryReconnectUserAsync()
        {
            try
            {
                // Signs in again with the email and password saved by the last successful
                // AuthenticateUserAsync, which also saves them again.
                await AuthenticateUserAsync(Core.Application.Current.LastRun.LastEmail, Core.Application.Current.LastRun.LastPassword);
                return true;
            } catch
            {
                return false;
            }
        }

        public async Task<bool>TryReconnectUserFromExternalProvider (string token, SignInProvider provider)
        {
            try
            {
                await AuthenticateUserFromExternalProviderAsync(token, provider);
                return true;
            }
            catch
            {
                return false;
            }
        }

        async Task RevokeUserTokenAsync (string token)
        {
            await service.RevokeTokenAsync (token).ConfigureAwait(false);
        }

        public async Task<string> RefreshTokenAsync()
        {
            // The current token is revoked before a new one is requested with the stored
            // credentials.
            await RevokeUserTokenAsync (Core.Application.Current.Session.AuthorizationToken);
            string email = Core.Application.Current.LastRun.LastEmail;
            string password = Core.Application.Current.LastRun.LastPassword;
            var refreshedToken = await service.TryAuthorizeAsync (email, password).ConfigureAwait(false);
            // Only the token and its expiry are replaced; the user, speech token and badge count
            // from InitSession are left as they were.
            Core.Application.Current.Session.SetAuthorizationValues (refreshedToken.Token, refreshedToken.ExpirationDate);
            return refreshedToken.Token;
        }

        public async Task LogoutAsync()
        {
            // The logout popup is pushed before any cleanup so it stays visible while the steps
            // run; the finally block pops it whether or not a step throws.
            await ((Xamarin.Forms.Page)Core.Application.Current.AppInstance.MainPage).Navigation.PushPopupOnMainThreadAsync (new LogoutPopup ());
            try
            {
                Caching.Factory.CleanCompleteCache();
                await Session.Current.LogoutAsync();
                Core.Application.Current.ClearHistory();
                Core.Utils.Device.DeviceInfosFactory.Instance.ClearBadge ();
                ThreadManagerFactory.ExecuteOnMainThread (() =>
                {
                    // Replacing MainPage with a new navigation root drops the old page stack and
                    // leaves only the sign-in page.
                    Core.Application.Current.AppInstance.MainPage = new NavigationPage(new SignIn());
                });
            }
            finally
            {
                // MainPage is read again here, so by this point it may already be the new sign-in
                // navigation page.
                await ((Xamarin.Forms.Page)Core.Application.Current.AppInstance.MainPage).Navigation.PopPopupOnMainThreadAsync();
            }
        }
    }
}
