/*
 * Lets the platform keep the device awake, or stop doing so.
 */
namespace WelvaDex.Core.Utils.Device
{
	public interface IDeviceSleep
	{
		void PreventSleep(bool prevent);
	}
}
