using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelvaDex.App.Converters
{
    /// <summary>
    /// True when the value is null or its text is blank.
    /// </summary>
    public class IsNullOrWithespaceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrWhiteSpace(value?.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
