/*
 * Lets a JSON string call JSONSerializer.UnserializeObject on itself as an extension method.
 */
namespace WelvaDex.Core.Utils.Serialization
{
	public static class JSONSerializerExtensions
	{
		public static T UnserializeObject<T>(this string str)
		{
			return JSONSerializer.UnserializeObject<T>(str);
		}
	}
}
