using System.Collections.Generic;
using System.Linq;

namespace WelvaDex.App
{
    /// <summary>
    /// Extension methodes for <see cref="IList{T}"/>.
    /// </summary>
    public static class IListExtensions
    {
        /// <summary>
        /// Method extension for <see cref="IList{T}"/>.
        /// Add range for objects that IList not implements.
        /// </summary>
        /// <typeparam name="T">The type of elements in the list.</typeparam>
        /// <param name="items">List to add the range of elements.</param>
        /// <param name="collection">Items to add it to the list.</param>
        public static void AddRange<T>(this IList<T> items, IEnumerable<T> collection)
        {
            // Items are appended in enumeration order with no duplicate check.
            collection.Apply(items.Add);
        }

        /// <summary>
        /// Method to remove range for objects that IList not implements.
        /// </summary>
        /// <typeparam name="T">The type of elements in the list.</typeparam>
        /// <param name="items">List to remove the range of elements.</param>
        /// <param name="collection">Items to remove.</param>
        public static void RemoveRange<T>(this IList<T> items, IEnumerable<T> collection)
        {
            // Remove drops only the first equal occurrence for each entry. Entries not in the list
            // are ignored.
            collection.Apply(b => items.Remove(b));
        }

        /// <summary>
        /// Synchronize local collection with another
        /// external collection.
        /// </summary>
        /// <typeparam name="T">The type of elements in the list.</typeparam>
        /// <param name="items">Local collection.</param>
        /// <param name="collection">Collection to synchronize with.</param>
        public static void SyncCollection<T>(this IList<T> items, IEnumerable<T> collection)
        {
            // A null collection leaves items untouched. An empty one removes everything.
            if (collection == null)
                return;

            var collectionList = collection.ToList();

            // Each filter is materialised with ToList before items changes, so items is never
            // modified while it is being enumerated. Matching uses Equals through IndexOf.
            items.AddRange(collectionList.Where(b => items.IndexOf(b) == -1).ToList());
            // For example, items [A,B] synced with [B,C] becomes [A,B,C] after the add, then
            // [B,C].
            items.RemoveRange(items.Where(b => collectionList.IndexOf(b) == -1).ToList());
        }
    }
}
