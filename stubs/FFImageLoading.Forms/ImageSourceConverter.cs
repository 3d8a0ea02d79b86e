// Stand-in for package Xamarin.FFImageLoading.Forms: reads an image source from text.
using System;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    /// <summary>
    /// An absolute http(s) address gives a UriImageSource, any other text a FileImageSource,
    /// blank text none.
    /// </summary>
    public class ImageSourceConverter : TypeConverter
    {
        public override bool CanConvertFrom(Type sourceType) => sourceType == typeof(string);

        public override object ConvertFromInvariantString(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;

            var text = value.Trim();
            if (Uri.TryCreate(text, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                return ImageSource.FromUri(uri);

            return ImageSource.FromFile(text);
        }
    }
}
