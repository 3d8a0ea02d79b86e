using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelvaDex.App.Converters
{
    /// <summary>
    /// Shows a date in local time, in the culture's short date and time ("g") unless the parameter
    /// gives another format.
    /// </summary>
    public class MomentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime date))
                return value;
            return date.ToLocalTime().ToString(parameter?.ToString() ?? "g", culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
