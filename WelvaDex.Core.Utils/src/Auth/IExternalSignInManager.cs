/*
 * Contracts for the platform sign-in managers; the Google and Facebook interfaces add no members
 * and only mark which provider an implementation serves.
 */
using System;
using System.Threading.Tasks;

namespace WelvaDex.Core.Utils.Auth
{
	/// <summary>
	/// A device's sign-in through an outside provider.
	/// </summary>
	public interface IExternalSignInManager
	{
		void Login(Action<ExternalUser, State, string> onCompleted);
		Task<string> RetreiveAuthTokenAsync(string email);
		bool IsLoggedIn();
		void Logout();
	}

	public interface IGoogleSignInManager : IExternalSignInManager
	{
	}

	public interface IFacebookSignInManager : IExternalSignInManager
	{
	}
}
