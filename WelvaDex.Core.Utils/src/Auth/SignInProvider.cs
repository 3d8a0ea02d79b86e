namespace WelvaDex.Core.Utils.Auth
{
	/// <summary>
	/// How an account signs in; the names are sent to and read from the servers.
	/// </summary>
	public enum SignInProvider
	{
		None,
		Login,
		Google,
		Facebook
	}

	public enum State
	{
		Completed,
		Failed,
		Canceled
	}

	public class ExternalUser
	{
		public SignInProvider Provider { get; set; }
		public string Email { get; set; }
	}
}
