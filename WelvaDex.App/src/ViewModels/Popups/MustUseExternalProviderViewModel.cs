/*
 * Popup view model that closes every popup and replays a sign-in on the SignIn page already in the
 * navigation stack, using the provider stored in ExternalProvider. For a local account the stored
 * Email is copied into that page before its sign-in command runs.
 */
using WelvaDex.App.Views.Login;
using WelvaDex.Core.Extensions;
using WelvaDex.Core.Utils.Auth;
using Xamarin.Forms;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace WelvaDex.App.ViewModels.Popups
{
    public class MustUseExternalProviderViewModel : ViewModelBase
    {
        private ICommand connectCommand;

        public string Email { get; set; }
        public SignInProvider ExternalProvider { get; set; }

        /// <summary>
        /// All three flags compare the same enum value, so at most one of them is true at a time.
        /// </summary>
        public bool IsFacebook => ExternalProvider == SignInProvider.Facebook;
        public bool IsGoogle => ExternalProvider == SignInProvider.Google;
        public bool IsLocalAccount => ExternalProvider == SignInProvider.Login;

        /// <summary>
        /// Gets the Connect Command
        /// </summary>
        public ICommand ConnectCommand => ReturnCommand(ref connectCommand, async () => { await ConnectAction(); });

        public async Task ConnectAction()
        {
            // Popups are closed first so the sign-in flow runs on the underlying page rather than
            // behind the popup.
            await CurrentNavigation.PopAllPopupOnMainThreadAsync();

            // Only the first SignIn page in the stack is used. Without one, the popups are closed
            // and nothing else happens.
            SignIn page = CurrentNavigation.NavigationStack.FirstOrDefault(x => x is SignIn) as SignIn;
            if (page == null) return;

            // Any other ExternalProvider value matches none of these branches, and nothing is
            // executed.
            if (ExternalProvider == SignInProvider.Facebook)
                page.ViewModel.FacebookSignInCommand?.Execute(null);
            else if (ExternalProvider == SignInProvider.Google)
                page.ViewModel.GoogleSignInCommand?.Execute(null);
            else if (ExternalProvider == SignInProvider.Login)
            {
                // The email is set before the command runs so the sign-in starts with the address
                // this popup was given.
                page.ViewModel.Email = Email;
                page.ViewModel.SignInCommand.Execute(null);
            }
        }
    }
}
