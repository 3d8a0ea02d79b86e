/*
 * Clamps any IComparable<T> value, e.g. 12.Clamp(0, 10) returns 10; min is checked first.
 */
using System;
namespace System
{
	public static class DoubleExtensions
	{
		public static T Clamp<T>(this T val, T min, T max) where T : IComparable<T>
		{
			if (val.CompareTo(min) < 0) return min;
			else if (val.CompareTo(max) > 0) return max;
			else return val;
		}
	}
}
