using System;
using System.Globalization;
using WelvaDex.App.ViewModels;
using Xamarin.Forms;

namespace WelvaDex.App.Converters
{
    /// <summary>
    /// Gives the full address of a media, as a Uri when asked for one and as an image source
    /// otherwise; the image loader adds the session's token to the request.
    /// </summary>
    public class MediaConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is MediaViewModel media) || string.IsNullOrWhiteSpace(media.URL))
                return null;

            var uri = new Uri(media.FullURL);
            return targetType == typeof(Uri) ? (object)uri : ImageSource.FromUri(uri);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
