/*
 * Shows one icon-font glyph as a Label. Setting Icon turns the enum's numeric value into a Unicode
 * character and puts it in Text, and the constructor sets the icofont family, the size, the margin
 * and centring.
 */
using WelvaDex.Core.UI.Controls.Fonts;
using Xamarin.Forms;

namespace WelvaDex.Core.UI.Controls
{
    public class IcoFontIcon : Label
    {
        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(
                "Icon", typeof(IcoFont), typeof(IcoFontIcon),
                IcoFont.none,
                BindingMode.TwoWay,
                propertyChanged: (bindableObject, oldValue, newValue) => ((IcoFontIcon)bindableObject).IconChanged((IcoFont)newValue));

        public IcoFont Icon { get => (IcoFont)GetValue(IconProperty); set => SetValue(IconProperty, value); }

        private void IconChanged(IcoFont icon)
        {
            // The enum value is used as the glyph's code point; char.ConvertFromUtf32 throws for
            // values outside the Unicode range or inside the surrogate range.
            this.Text = char.ConvertFromUtf32((int)icon);
        }

        public IcoFontIcon() : base()
        {
            this.FontFamily = "icofont";
            this.Margin = new Thickness(5, 0);
            this.FontSize = 20;            
            this.VerticalOptions = LayoutOptions.Center;
            this.VerticalTextAlignment = TextAlignment.Center;
            this.HorizontalTextAlignment = TextAlignment.Center;
        }

    }
}
