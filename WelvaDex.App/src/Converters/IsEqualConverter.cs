using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelvaDex.App.Converters
{
    /// <summary>
    /// True when the value reads the same as the parameter; XAML parameters are strings, so both
    /// sides are compared as text.
    /// </summary>
    public class IsEqualConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value?.ToString() == parameter?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
