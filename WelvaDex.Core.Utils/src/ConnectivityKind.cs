/*
 * Holds one flag per connection kind: cellular, Wi-Fi, Bluetooth, other.
 */
namespace WelvaDex.Core.Utils
{
	public class ConnectivityKind
	{
		public bool IsCellular { get; set; }

		public bool IsWifi { get; set; }

		public bool IsBluetooth { get; set; }

		public bool Other { get; set; }
	}
}
