/*
 * Holds the payload so Data is read through the kind-dispatching converter.
 */
using WelvaDex.Core.Utils.Notifications.Converters;
using Newtonsoft.Json;

namespace WelvaDex.Core.Utils.Notifications.Data
{
	public class TalsaVexDataWrapper
	{
		[JsonConverter(typeof(TalsaVexDataConverter))]
		public TalsaVexData Data { get; set; }
	}
}
