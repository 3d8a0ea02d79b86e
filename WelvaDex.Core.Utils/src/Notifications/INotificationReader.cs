/*
 * Empty interface that declares no members.
 */
namespace WelvaDex.Core.Utils.Notifications
{
	public interface INotificationReader
	{
	}
}
