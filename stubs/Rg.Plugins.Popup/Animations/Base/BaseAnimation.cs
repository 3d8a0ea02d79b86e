// Stand-in for package Rg.Plugins.Popup: the timing shared by the popup animations.
using Rg.Plugins.Popup.Converters.TypeConverters;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Animations.Base
{
    /// <summary>
    /// Durations are in milliseconds.
    /// </summary>
    public abstract class BaseAnimation
    {
        [TypeConverter(typeof(UintTypeConverter))]
        public uint DurationIn { get; set; }

        [TypeConverter(typeof(UintTypeConverter))]
        public uint DurationOut { get; set; }

        public Easing EasingIn { get; set; }

        public Easing EasingOut { get; set; }
    }
}
