/*
 * Turns a number into display text, capping it at a limit taken from the converter parameter or
 * 1000 when the parameter is missing or not a long.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelvaDex.App.Converters
{
    public class MaxValueDisplayConverter : IValueConverter
    {
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // Null and non-numeric values pass through unchanged instead of becoming text.
            if (value == null || !value.IsNumber())
                return value;

            // For value 1500 and no parameter, maxValue is 1000 and the result is "999+"; with
            // parameter "100", value 100 gives "99+" and value 42 gives "42".
            if (!long.TryParse(parameter?.ToString(), out var maxValue)) maxValue = 1000;
            var number = long.Parse(value.ToString());

            if (number >= maxValue)
                return $"{maxValue - 1}+";

            return number.ToString();
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // One-way converter: ConvertBack hands the value back unchanged.
            return value;
        }
    }
}
