using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace WelvaDex.App.Converters
{
    /// <summary>
    /// True when the collection is null or holds no item.
    /// </summary>
    public class IsEmptyCollectionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is IEnumerable items) || !items.GetEnumerator().MoveNext();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
