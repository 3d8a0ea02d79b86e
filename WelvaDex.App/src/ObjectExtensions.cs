using System.Linq;

namespace WelvaDex.App
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Only exact runtime types match, so enums, char and bool give false. A null value throws
        /// in GetType.
        /// </summary>
        public static bool IsNumber(this object value)
        {
            return new[]
            {
                typeof(sbyte),
                typeof(byte),
                typeof(short),
                typeof(ushort),
                typeof(int),
                typeof(uint),
                typeof(long),
                typeof(ulong),
                typeof(float),
                typeof(double),
                typeof(decimal)
            }.Any(x => value.GetType() == x);
        }

        /// <summary>
        /// Runs the actions on the object, in order, and returns it, so it can be set up inside an
        /// expression.
        /// </summary>
        public static T With<T>(this T value, params System.Action<T>[] actions)
        {
            foreach (var action in actions)
                action(value);
            return value;
        }
    }
}
