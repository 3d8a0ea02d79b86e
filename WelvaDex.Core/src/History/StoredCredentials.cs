/*
 * Keeps an email and password as JSON encrypted through SecuredPassword and restores them by the
 * reverse steps. Unserialize returns null for blank input or when decryption yields blank text,
 * and otherwise deserializes the decrypted JSON.
 */
using WelvaDex.Core.Utils.Cryptography;
using WelvaDex.Core.Utils.Serialization;

namespace WelvaDex.Core.History
{
    public class StoredCredentials
    {
        public const string STORED_CREDENTIALS_KEY = "storedCredentials";

        public string Email { get; set; }

        public string Password { get; set; }

        public static StoredCredentials Unserialize(string savedValue)
        {
            if (string.IsNullOrWhiteSpace(savedValue))
            {
                return null;
            }

            var clearValues = SecuredPassword.Decrypt(savedValue);

            if (string.IsNullOrWhiteSpace(clearValues))
            {
                return null;
            }

            return JSONSerializer.UnserializeObject<StoredCredentials>(clearValues);
        }

        public string SerializeAndSecure()
        {
            // Returns null when the email is blank; external sign-ins keep the email with a null
            // password.
            if (string.IsNullOrWhiteSpace(this.Email))
            {
                return null;
            }

            // The instance is serialized to JSON first and only that text is encrypted;
            // Unserialize decrypts and then deserializes.
            return SecuredPassword.Crypt(JSONSerializer.SerializeObject(this, false));
        }
    }
}
