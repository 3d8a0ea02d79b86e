using WelvaDex.Core.Utils.Notifications.Data;
using Newtonsoft.Json;

namespace WelvaDex.Core.Utils.Notifications
{
	public abstract class NotificationBase
	{
		/// <summary>
		/// Maps the JSON key "talsavex" of the payload onto the typed extra data.
		/// </summary>
		[JsonProperty("talsavex")]
		public TalsaVexDataWrapper ExtraData { get; set; }

		public abstract string Title { get; }

		public abstract string Message { get; }

		public abstract bool IsSilentNotification { get; }
	}
}
