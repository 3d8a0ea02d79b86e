using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelvaDex.App.Converters
{
    /// <summary>
    /// Negates a boolean, both ways; anything that is not a boolean counts as false.
    /// </summary>
    public class InvertedBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }
    }
}
