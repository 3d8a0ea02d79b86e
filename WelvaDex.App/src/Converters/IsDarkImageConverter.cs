/*
 * Picks a foreground color for a bound image, choosing one color for dark images and another for
 * light ones. The converter parameter is parsed by `DarkImageParameter.TreatParameters` into the
 * two colors plus option strings for media and avatar images. `Convert` then turns a media view
 * model or an eligible avatar view model into an `ImageSource`. It measures that image's luminance
 * and returns the dark or light color.
 */
using WelvaDex.App.ViewModels;
using WelvaDex.Core;
using WelvaDex.Core.Utils.Helpers;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace WelvaDex.App.Converters
{
    public class IsDarkImageConverter : IValueConverter
    {
        /// <summary>
        /// Holds the parsed converter parameter; when no key overrides them, the colors default to
        /// white for dark images and black for light ones.
        /// </summary>
        public class DarkImageParameter
        {
            private const string DARK_COLOR_PARAMETER_KEY = "dark";
            private const string LIGHT_COLOR_PARAMETER_KEY = "light";
            private const string MEDIA_PARAMETERS_PARAMETER_KEY = "media";
            private const string AVATAR_PARAMETERS_PARAMETER_KEY = "avatar";

            public Color DarkColor { get; private set; } = Color.White;
            public Color LightColor { get; private set; } = Color.Black;
            public string MediaParameters { get; private set; }
            public string AvatarParameters { get; private set; }

            public static DarkImageParameter TreatParameters(object parameters)
            {
                var param = new DarkImageParameter();

                // A parameter with no ';' is not parsed at all, so a lone "dark:#fff" still yields
                // the white/black defaults.
                if (parameters == null || !parameters.ToString().Contains(";"))
                {
                    return new DarkImageParameter() { DarkColor = Color.White, LightColor = Color.Black };
                }

                // Manage parameter definition - should be like, for example: "dark:#fff; light:#000; media:w=200;h=200;du=2000"
                string lastKey = null;
                // For "dark:#fff; light:#000; media:w=200;h=200;du=2000" the segments are
                // "dark:#fff", " light:#000", " media:w=200", "h=200" and "du=2000"; the last two
                // have no ':' and are appended to the media value, giving "w=200;h=200;du=2000".
                foreach (string p in parameters.ToString().Split(new char[] { ';' }))
                {
                    if (p.Contains(":"))
                    {
                        string[] key_value = p.Split(new char[] { ':' });
                        // This is set for every segment containing ':', including unknown keys, so
                        // only colon-less segments right after a media entry get appended.
                        lastKey = key_value[0].Trim();

                        switch (key_value[0].Trim())
                        {
                            case DARK_COLOR_PARAMETER_KEY:
                                // Only the text between the first and second ':' is used as the
                                // value.
                                param.DarkColor = (Color)new ColorTypeConverter().ConvertFromInvariantString(key_value[1]);
                                break;

                            case LIGHT_COLOR_PARAMETER_KEY:
                                param.LightColor = (Color)new ColorTypeConverter().ConvertFromInvariantString(key_value[1]);
                                break;

                            case MEDIA_PARAMETERS_PARAMETER_KEY:
                                param.MediaParameters = key_value[1];
                                break;

                            case AVATAR_PARAMETERS_PARAMETER_KEY:
                                param.AvatarParameters = key_value[1];
                                break;

                            default:
                                // Unknown keys are traced and skipped rather than rejected.
                                Trace.WriteLine($"IsDarkImageConverter parameters not manage {key_value[0]} parameter key. Omitted parameter.");
                                break;
                        }
                    }
                    else if (lastKey == MEDIA_PARAMETERS_PARAMETER_KEY && !string.IsNullOrWhiteSpace(p))
                    {
                        // Further ';'-separated media settings belong to the preceding media value.
                        param.MediaParameters += ";" + p;
                    }
                }

                return param;
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var param = DarkImageParameter.TreatParameters(parameter);

            // If value is null return default dark (default white) value
            if (value == null) return param.DarkColor;

            object imgSource = value;

            // Media view models are turned into a URI string using the media options, then parsed
            // into an `ImageSource`.
            if (value is MediaViewModel)
            {
                // Convert Media to ImageSource
                string imgSourceUriStr = new MediaConverter().Convert(value, typeof(Uri), param.MediaParameters, culture).ToString();

                // Convert string to ImageSource
                imgSource = new ImageSourceConverter().ConvertFromInvariantString(imgSourceUriStr);
            }
            else if (value is ViewModelBase && AvatarConverterAttribute.IsValidViewModel(value))
            {
                // Convert Avatar ViewModelBase to ImageSource
                imgSource = new AvatarConverter().Convert(value, typeof(ImageSource), param.AvatarParameters, culture);
            }

            // Check if imgSource isn't null and is a ImageSource object.
            // Can throw ArgumentException if it's not.
            if (imgSource == null || !(imgSource is ImageSource))
                throw new ArgumentException("Value must be an ImageSource object", nameof(value));

            // Return color in function with the luminance of the picture.
            return new TaskCompletionNotifier<Luminance>(Task.Run(async () => await ImageLuminanceFactory.Get().GetImageLuminanceAsync(imgSource as ImageSource))).Result == Luminance.Dark ? param.DarkColor : param.LightColor;
        }

        /// <summary>
        /// There is no reverse mapping from a color to an image, so the value is returned
        /// unchanged.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
