/*
 * Maps a UserAvailability value to a colour for binding in the views. Any value that is not a
 * UserAvailability, null included, throws. Absent, Busy and Available each get their own fixed
 * colour, and any other enum value falls through to a default colour. ConvertBack does no
 * conversion and returns its input.
 */
using System;
using System.Globalization;
using WelvaDex.App.ViewModels;
using Xamarin.Forms;

namespace WelvaDex.App.Converters
{
    public class UserAvailabilityConverter : IValueConverter
    {
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            if (!(value is UserAvailability)) throw new Exception("Invalid conversion");

            switch (((UserAvailability) value))
            {
                case UserAvailability.Absent:
                    return Color.FromHex("#F2064F");
                case UserAvailability.Busy:
                    return Color.FromHex("#FFB300");
                case UserAvailability.Available:
                    return Color.FromHex("#8DD065");
            }

            return Color.FromHex("#C3C3C3");
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            return value;
        }
    }
}
