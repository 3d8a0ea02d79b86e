namespace WelvaDex.Core.Utils.AddressBook
{
	/// <summary>
	/// One contact of the device's address book; ImageData is empty when it has no picture.
	/// </summary>
	public class Contact
	{
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string Email { get; set; }
		public byte[] ImageData { get; set; } = new byte[0];
	}
}
