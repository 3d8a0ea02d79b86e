using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace WelvaDex.Core.Utils.Cryptography
{
	/// <summary>
	/// Reversible AES encryption of what the app keeps on the device; the IV is stored before the cipher text.
	/// </summary>
	public static class SecuredPassword
	{
		static readonly byte[] key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(typeof(SecuredPassword).FullName));

		public static string Crypt(string clear)
		{
			using (var aes = Aes.Create())
			{
				aes.Key = key;
				aes.GenerateIV();
				using (var ms = new MemoryStream())
				{
					ms.Write(aes.IV, 0, aes.IV.Length);
					using (var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
					{
						var bytes = Encoding.UTF8.GetBytes(clear ?? string.Empty);
						cs.Write(bytes, 0, bytes.Length);
					}
					return Convert.ToBase64String(ms.ToArray());
				}
			}
		}

		/// <summary>
		/// Input that was not made by Crypt gives null.
		/// </summary>
		public static string Decrypt(string secured)
		{
			try
			{
				var data = Convert.FromBase64String(secured);
				using (var aes = Aes.Create())
				{
					aes.Key = key;
					aes.IV = data.Take(16).ToArray();
					using (var decryptor = aes.CreateDecryptor())
						return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 16, data.Length - 16));
				}
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
