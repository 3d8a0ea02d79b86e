using System.Security.Cryptography;
using System.Text;

namespace WelvaDex.Core.Utils.Cryptography
{
	public static class MD5Core
	{
		/// <summary>
		/// Hex MD5 of the UTF-8 bytes of the input.
		/// </summary>
		public static string GetHashString(string input)
		{
			using (var md5 = MD5.Create())
			{
				var sb = new StringBuilder();
				foreach (var b in md5.ComputeHash(Encoding.UTF8.GetBytes(input)))
					sb.Append(b.ToString("x2"));
				return sb.ToString();
			}
		}
	}
}
