using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using WelvaDex.App.Services.Interfaces;
using WelvaDex.App.ViewModels;
using WelvaDex.Core.UI.Utils;
using Xamarin.Forms;

namespace WelvaDex.App.Converters
{
    /// <summary>
    /// Turns a view model marked with AvatarConverterAttribute into its avatar: the uploaded
    /// picture when it has one (a thumbnail when the parameter is "thumbnail"), otherwise an image
    /// generated from its name. The bytes load when the image asks for them.
    /// </summary>
    public class AvatarConverter : IValueConverter
    {
        private const int THUMBNAIL_SIZE = 200;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var attribute = AvatarConverterAttribute.Get(value);
            if (attribute == null)
                return null;

            var type = value.GetType();
            var picture = type.GetProperty(attribute.PictureProperty)?.GetValue(value) as MediaViewModel;
            var name = type.GetProperty(attribute.NameProperty)?.GetValue(value) as string;
            var thumbnail = Enum.TryParse(parameter?.ToString(), out AvatarKind kind) && kind == AvatarKind.thumbnail;

            return ImageSource.FromStream(async token => new MemoryStream(await LoadAsync(picture, name, thumbnail).ConfigureAwait(false)));
        }

        private static async Task<byte[]> LoadAsync(MediaViewModel picture, string name, bool thumbnail)
        {
            if (string.IsNullOrWhiteSpace(picture?.Uid))
                return GenericAvatarGenerator.Generate(name ?? "", THUMBNAIL_SIZE, THUMBNAIL_SIZE, true);

            var mediaService = DependencyService.Get<IMediaService>();
            return thumbnail
                ? await mediaService.GetFromUId(picture.Uid, THUMBNAIL_SIZE, THUMBNAIL_SIZE).ConfigureAwait(false)
                : await mediaService.GetFromUId(picture.Uid).ConfigureAwait(false);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
