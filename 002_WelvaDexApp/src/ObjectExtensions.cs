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
    }
}
