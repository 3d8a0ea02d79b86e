// Stand-in for package Rg.Plugins.Popup: reads XAML text such as DurationIn="100" as a uint.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Converters.TypeConverters
{
    public class UintTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            if (uint.TryParse(value?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var result))
                return result;

            throw new InvalidOperationException($"Cannot convert \"{value}\" into {typeof(uint)}");
        }
    }
}
