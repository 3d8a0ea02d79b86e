using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace WelvaDex.Core.Utils.Auth
{
	/// <summary>
	/// Hands each provider's sign-in to the device's manager registered for it.
	/// </summary>
	public class SignInManager
	{
		IExternalSignInManager Get(SignInProvider provider)
		{
			switch (provider)
			{
				case SignInProvider.Google:
					return DependencyService.Get<IGoogleSignInManager>();
				case SignInProvider.Facebook:
					return DependencyService.Get<IFacebookSignInManager>();
			}
			return null;
		}

		/// <summary>
		/// The external provider the user is still signed in with, else None.
		/// </summary>
		public SignInProvider ConnectedWithExternalProvider()
		{
			foreach (var provider in new[] { SignInProvider.Google, SignInProvider.Facebook })
				if (Get(provider)?.IsLoggedIn() == true)
					return provider;
			return SignInProvider.None;
		}

		public void Login(SignInProvider provider, Action<ExternalUser, State, string> onCompleted)
		{
			var manager = Get(provider);
			if (manager == null)
				onCompleted(new ExternalUser { Provider = provider }, State.Failed, $"{provider} sign-in is not available");
			else
				manager.Login(onCompleted);
		}

		public Task<string> RetreiveAuthTokenAsync(SignInProvider provider, string email)
		{
			return Get(provider)?.RetreiveAuthTokenAsync(email) ?? Task.FromResult<string>(null);
		}

		public void Logout(SignInProvider provider)
		{
			Get(provider)?.Logout();
		}
	}
}
