/*
 * An extension that uses reflection to find the enum field named after the value, then returns its
 * first TAttribute, or null when there is none.
 */
using System;
using System.Linq;
using System.Reflection;

namespace WelvaDex.Core.Utils
{
	public static class Attribute
	{
		public static TAttribute GetAttribute<TAttribute>(this Enum enumValue)
				where TAttribute : System.Attribute
		{
			var attributes = enumValue
				.GetType()
				.GetRuntimeField(enumValue.ToString())
				.GetCustomAttributes<TAttribute>();

			if (attributes == null)
				return default(TAttribute);

			return attributes.FirstOrDefault();
		}
	}
}
