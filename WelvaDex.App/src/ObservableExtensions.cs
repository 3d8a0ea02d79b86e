using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms.Internals;

namespace WelvaDex.App
{
    /// <summary>
    /// Extension methodes for <see cref="ObservableCollection{T}"/>.
    /// </summary>
    public static class ObservableExtensions
    {
        /// <summary>
        /// Adds the elements of the specified collection to the end of the <see cref="ObservableCollection{T}"/>.
        /// </summary>
        /// <typeparam name="T">The type of elements in the list.</typeparam>
        /// <param name="collection"><see cref="ObservableCollection{T}"/></param>
        /// <param name="items">The collection whose elements should be added to the end of the <see cref="ObservableCollection{T}"/>. The collection itself cannot be null, but it can contain elements that are null, if type T is a reference type.</param>
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            // A null items leaves the collection untouched. ToList snapshots items first, and each
            // Add raises its own change notification.
            if (items == null)
                return;
            items.ToList().ForEach(c => collection.Add(c));
        }

        /// <summary>
        /// Replaces all items in <see cref="ObservableCollection{T}"/> by new range.
        /// If items is null, <see cref="ObservableCollection{T}"/> is not modified.
        /// </summary>
        public static void ReplaceByRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            if (items == null)
                return;

            // Clear raises a reset notification before the new items are added one by one.
            collection.Clear();
            collection.AddRange(items);
        }

        /// <summary>
        /// Additionally to <see cref="ObservableExtensions.ReplaceByRange{T}(ObservableCollection{T}, IEnumerable{T})"/>
        /// you can execute additional code <paramref name="afterChange"/> action. This will be executed after items in
        /// <see cref="ObservableCollection{T}"/> has been changed. 
        /// </summary>
        public static void ReplaceByRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items, System.Action<IEnumerable<T>> afterChange)
        {
            // afterChange runs even when items is null, and then it receives null while the
            // collection stays unchanged.
            collection.ReplaceByRange(items);
            afterChange?.Invoke(items);
        }

        /// <summary>
        /// Synchronize the local collection with another
        /// external collection.
        /// </summary>
        /// <typeparam name="T">The type of the collection items.</typeparam>
        /// <param name="items">Local collection.</param>
        /// <param name="collection">External collection to synchronize with.</param>
        public static void SyncCollection<T>(this ObservableCollection<T> items, IList<T> collection, bool canSort = false)
        {
            // AsEnumerable makes overload resolution pick the IList/IEnumerable version instead of
            // calling this method again. That step appends missing items and removes extras. The
            // loop below only reorders.
            items.SyncCollection(collection.AsEnumerable());

            if (!canSort)
                return;

            // Moves each item to its position in collection. For example, items [A,B,C] with
            // collection [C,A,B] moves C from index 2 to 0, giving [C,A,B].
            for (var i = 0; i < collection.Count; i++)
            {
                var index = items.IndexOf(collection[i]);
                if (index != i)
                    items.Move(index, i);
            }
        }
    }
}
