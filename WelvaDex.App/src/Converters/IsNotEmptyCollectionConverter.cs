/*
 * Gives the negation of IsEmptyCollectionConverter, so null or a value that is not a collection
 * gives false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelvaDex.App.Converters
{
    /// <summary>
    /// True when the collection holds at least one item.
    /// </summary>
    public class IsNotEmptyCollectionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Builds a fresh IsEmptyCollectionConverter on each call; the cast holds because that
            // converter always returns a bool.
            return !(bool)new IsEmptyCollectionConverter().Convert(value, targetType, parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
