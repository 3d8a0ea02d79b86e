/*
 * Converts between DateTime and whole seconds since the Unix epoch. Local times are made UTC
 * first, Unspecified counts as UTC, and fractions of a second are dropped.
 */
using System;

namespace WelvaDex.Core.Utils
{
	public static class DateTimeUtilities
	{
		static DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static DateTime FromEpoch(long epochValue)
		{
			return Epoch.AddSeconds(epochValue);
		}

		public static long ToEpoch(this DateTime val)
		{
			return (long)((val.Kind == DateTimeKind.Local ? val.ToUniversalTime() : val) - Epoch).TotalSeconds;
		}
	}
}
