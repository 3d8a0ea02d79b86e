/*
 * Matches the whole address, ignoring case: dot-separated local atoms, @, then hyphen-allowed
 * domain labels with at least one dot.
 */
using System.Text.RegularExpressions;

namespace WelvaDex.Core.Utils.Helpers
{
	public static class EmailValidator
	{
		public static bool IsValid(string email)
		{
            return Regex.IsMatch(email, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z",
                                   RegexOptions.IgnoreCase);
		}
	}
}
