// Stands in for the Android device's Google and Facebook sign-in SDKs: the account's e-mail is asked at the console; the token is "ext:<Provider>:<email>".
using System;
using System.IO;
using System.Threading.Tasks;
using WelvaDex.Core.Utils.Auth;
using WelvaDex.Stubs.Android.Platform;

namespace WelvaDex.Stubs.Android.Devices
{
    /// <summary>
    /// The account signed in on the device is kept in the data folder, so it stays signed in
    /// across starts, as with the real SDKs.
    /// </summary>
    public abstract class ExternalSignInManager : IExternalSignInManager
    {
        private readonly SignInProvider provider;

        protected ExternalSignInManager(SignInProvider provider) => this.provider = provider;

        private string AccountFile => Path.Combine(Host.DataFolder, "accounts", provider.ToString().ToLowerInvariant());

        /// <summary>
        /// Asks which account to use; an empty answer cancels.
        /// </summary>
        public async void Login(Action<ExternalUser, State, string> onCompleted)
        {
            var user = new ExternalUser { Provider = provider };
            string email;
            try
            {
                email = (await Host.AskAsync($"{provider} account e-mail (empty to cancel)"))?.Trim();
            }
            catch (Exception ex)
            {
                onCompleted(user, State.Failed, ex.Message);
                return;
            }

            if (string.IsNullOrEmpty(email))
            {
                onCompleted(user, State.Canceled, null);
                return;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(AccountFile));
            File.WriteAllText(AccountFile, email);
            user.Email = email;
            onCompleted(user, State.Completed, null);
        }

        /// <summary>
        /// The token the sign-in server's external grant takes for this account.
        /// </summary>
        public Task<string> RetreiveAuthTokenAsync(string email)
            => Task.FromResult($"ext:{provider}:{email}");

        public bool IsLoggedIn() => File.Exists(AccountFile);

        public void Logout()
        {
            if (File.Exists(AccountFile))
                File.Delete(AccountFile);
        }
    }

    public class GoogleSignInManager : ExternalSignInManager, IGoogleSignInManager
    {
        public GoogleSignInManager() : base(SignInProvider.Google) { }
    }

    public class FacebookSignInManager : ExternalSignInManager, IFacebookSignInManager
    {
        public FacebookSignInManager() : base(SignInProvider.Facebook) { }
    }
}
