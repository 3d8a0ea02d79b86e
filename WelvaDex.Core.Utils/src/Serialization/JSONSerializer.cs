/*
 * Static wrappers over Newtonsoft's JsonConvert for serializing, optionally indented or with extra
 * converters, and for deserializing, optionally with converters.
 */
using Newtonsoft.Json;

namespace WelvaDex.Core.Utils.Serialization
{
	public sealed class JSONSerializer
	{
		public static string SerializeObject(object obj, bool indented = false)
		{
			return JsonConvert.SerializeObject(obj, indented ? Formatting.Indented : Formatting.None);
		}

		public static string SerializeObjectWithConverters<T>(T obj, params JsonConverter[] converters)
		{
			// Defaults to compact output.
			return SerializeObjectWithConverters(obj, false, converters);
		}

		/// <summary>
		/// Only Formatting and Converters are set; every other setting keeps the Json.NET default.
		/// </summary>
		public static string SerializeObjectWithConverters<T>(T obj, bool indented, params JsonConverter[] converters)
		{
			return JsonConvert.SerializeObject(obj, 
				new JsonSerializerSettings
				{
                    Formatting = indented ? Formatting.Indented : Formatting.None,
					Converters = converters
				});
		}

		public static T UnserializeObject<T>(string str)
		{
			// A JSON null literal yields default(T).
			return JsonConvert.DeserializeObject<T>(str);
		}

		public static T UnserializeObjectWithConverters<T>(string str, params JsonConverter[] converters)
		{
			return JsonConvert.DeserializeObject<T>(str, converters);
		}
	}
}
