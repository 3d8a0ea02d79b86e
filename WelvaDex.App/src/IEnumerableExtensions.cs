using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Internals;

namespace WelvaDex.App
{
    /// <summary>
    /// Extension methodes for <see cref="IEnumerable{T}"/>.
    /// </summary>
    public static class IEnumerableExtensions
    {
        /// <summary>
        /// Apply
        /// </summary>
        /// <typeparam name="T">The type of elements in the enumerable object.</typeparam>
        /// <param name="items">Enumerable object.</param>
        /// <param name="predicate">Lambda expression to resolve with.</param>
        public static void Apply<T>(this IEnumerable<T> items, System.Action<T> predicate)
        {
            // A null action makes the call a no-op.
            if (predicate == null) return;

            // Runs the action on each element in enumeration order.
            items.ForEach(b => predicate(b));
        }
    }
}
