/*
 * Provides a Frame with bindable settings for a box shadow and a border: whether each is shown,
 * the shadow width, and the border width and color. Nothing here draws these; the card only stores
 * the values for whatever reads them. The constructor clears Frame's default padding so content
 * can reach the card's edges.
 */
using Xamarin.Forms;

namespace WelvaDex.Core.UI.Controls
{
    public class Card : Frame
    {

        /// <summary>
        /// Each callback writes the new value back through the property. SetValue with an equal
        /// value raises no second change, so this adds no further effect or loop.
        /// </summary>
        public static readonly BindableProperty ShowBoxShadowProperty =
            BindableProperty.Create(nameof(ShowBoxShadow), typeof(bool), typeof(Card),
                                    true,
                propertyChanged: (bindableObject, oldValue, newValue) =>
                {
                    var control = (Card)bindableObject;
                    control.ShowBoxShadow = (bool)newValue;
                });

        /// <summary>
        /// Defaults to 0.2; the value is stored as a float, so bound values must be float rather
        /// than double.
        /// </summary>
        public static readonly BindableProperty ShadowWidthProperty =
           BindableProperty.Create(nameof(ShadowWidth), typeof(float), typeof(Card),
                                   0.2f,
               propertyChanged: (bindableObject, oldValue, newValue) =>
               {
                   var control = (Card)bindableObject;
                   control.ShadowWidth = (float)newValue;
               });

        /// <summary>
        /// Off by default. BorderColor also defaults to Transparent, so turning it on shows nothing
        /// until a color is set.
        /// </summary>
        public static readonly BindableProperty ShowBorderProperty =
            BindableProperty.Create(nameof(ShowBorder), typeof(bool), typeof(Card),
                                    false,
                propertyChanged: (bindableObject, oldValue, newValue) =>
                {
                    var control = (Card)bindableObject;
                    control.ShowBorder = (bool)newValue;
                });

        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create(nameof(BorderWidth), typeof(int), typeof(Card),
                                    1,
                propertyChanged: (bindableObject, oldValue, newValue) =>
                {
                    var control = (Card)bindableObject;
                    control.BorderWidth = (int)newValue;
                });

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(Card),
                                    Color.Transparent,
                propertyChanged: (bindableObject, oldValue, newValue) =>
                {
                    var control = (Card)bindableObject;
                    control.BorderColor = (Color)newValue;
                });

        public bool ShowBoxShadow
        {
            get { return (bool)GetValue(ShowBoxShadowProperty); }
            set { SetValue(ShowBoxShadowProperty, value); }
        }

        public float ShadowWidth
        {
            get { return (float)GetValue(ShadowWidthProperty); }
            set { SetValue(ShadowWidthProperty, value); }
        }

        public bool ShowBorder
        {
            get { return (bool)GetValue(ShowBorderProperty); }
            set { SetValue(ShowBorderProperty, value); }
        }

        public int BorderWidth
        {
            get { return (int)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        /// <summary>
        /// Frame pads its content by default; zero padding lets content fill the card.
        /// </summary>
        public Card()
        {
            Padding = new Thickness(0);
        }
    }
}
