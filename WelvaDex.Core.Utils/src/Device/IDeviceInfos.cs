/*
 * Lists the device details and small device actions that each platform implements, resolved
 * through DependencyService.
 */
namespace WelvaDex.Core.Utils.Device
{
	public interface IDeviceInfos
	{
		string GetDeviceName();
		string GetManufacturer();
		string GetModel();
		string GetSerialNumber();
		string GetSystemName();
		string GetSystemVersion();
		bool HasNotch();
		void ClearBadge();
		void SetBadgeCount(int count);
		void CopyToClipboard(string message);
	}

	public static class DeviceInfosFactory
	{
		/// <summary>
		/// Same as calling Get; this class stores nothing between reads.
		/// </summary>
		public static IDeviceInfos Instance => Get();

		public static IDeviceInfos Get()
		{
			return Xamarin.Forms.DependencyService.Get<IDeviceInfos>();
		}
	}
}
