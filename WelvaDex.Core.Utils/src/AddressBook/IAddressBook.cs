using System;
using System.Collections.Generic;

namespace WelvaDex.Core.Utils.AddressBook
{
	/// <summary>
	/// The device's contacts, read through the platform implementation.
	/// </summary>
	public interface IAddressBook
	{
		IEnumerable<Contact> GetContacts(Func<Contact, bool> predicate);
	}

	public static class AddressBookFactory
	{
		/// <summary>
		/// Resolves the platform implementation, null when none is registered.
		/// </summary>
		public static IAddressBook Get()
		{
			return Xamarin.Forms.DependencyService.Get<IAddressBook>();
		}
	}
}
