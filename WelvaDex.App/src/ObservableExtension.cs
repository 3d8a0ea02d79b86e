/*
 * Copies a sequence into a new ObservableCollection, adding items one at a time in enumeration
 * order, optionally mapping each element first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace WelvaDex.App
{

    public static class ObservableExtension
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            var collection = new ObservableCollection<T>();
            foreach (var item in source)
                collection.Add(item);
            return collection;
        }

        public static ObservableCollection<T> ToObservableCollection<TObject, T>(this IEnumerable<TObject> source, Func<TObject, T> converter)
        {
            var collection = new ObservableCollection<T>();
            foreach (var item in source)
                collection.Add(converter(item));
            return collection;
        }
    }
}
