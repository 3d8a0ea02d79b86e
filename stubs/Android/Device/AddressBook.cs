// Stands in for the Android device's contacts (IAddressBook): the contacts listed in the data folder's contacts.json.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using WelvaDex.Core.Utils.AddressBook;

namespace WelvaDex.Stubs.Android.Devices
{
    public class AddressBook : IAddressBook
    {
        /// <summary>
        /// A JSON array of {"FirstName", "LastName", "Email"}; no file means no contacts.
        /// </summary>
        public static string FilePath { get; set; }

        public IEnumerable<Contact> GetContacts(System.Func<Contact, bool> predicate)
        {
            if (FilePath == null || !File.Exists(FilePath))
                return Enumerable.Empty<Contact>();

            var contacts = JsonConvert.DeserializeObject<List<Contact>>(File.ReadAllText(FilePath)) ?? new List<Contact>();
            return predicate == null ? contacts : contacts.Where(predicate).ToList();
        }
    }
}
