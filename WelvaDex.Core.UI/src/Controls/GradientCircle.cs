/*
 * Draws a filled ellipse whose fill is a two-colour gradient, with an optional solid outline. Each
 * bindable property routes bound values through its CLR setter, which stores the value and calls
 * Invalidate so the control repaints. Draw then reads the stored values, picks a radial or linear
 * NGraphics brush from Orientation, builds a pen only when BorderWidth is positive, and paints the
 * ellipse into the given rect. Tap handling comes from TappeableNControlView.
 */
using System.Runtime.CompilerServices;
using WelvaDex.Core.UI.Extensions;
using NGraphics;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using GradientBrush = NGraphics.GradientBrush;
using LinearGradientBrush = NGraphics.LinearGradientBrush;
using Point = NGraphics.Point;
using RadialGradientBrush = NGraphics.RadialGradientBrush;
using Size = NGraphics.Size;
using Rect = NGraphics.Rect;

namespace WelvaDex.Core.UI.Controls
{
    /// <summary>
    /// Clase para generar un cķrculo con gradiente segķn nos interese personalizarlo
    /// </summary>
    public class GradientCircle : TappeableNControlView
    {
        /// <summary>
        /// Bindable property StartColor
        /// </summary>
        public static BindableProperty StartColorProperty = BindableProperty.Create(nameof(StartColor),
           typeof(Color),
           typeof(GradientCircle),
           Color.White,
           BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
           {
               // Routing the bound value through the StartColor setter means binding updates also
               // call Invalidate; the setter writes back the value already stored, so no second
               // change callback follows.
               var control = bindable as GradientCircle;
               control.StartColor = (Color)newValue;
           });

        /// <summary>
        /// Gets or sets start color
        /// </summary>
        public Color StartColor
        {
            get { return (Color)this.GetValue(StartColorProperty); }
            set
            {
                this.SetValue(StartColorProperty, value);
                // Invalidate asks the control to repaint, so the new colour shows on the next
                // Draw.
                this.Invalidate();
            }
        }

        /// <summary>
        /// Bindable property EndColor
        /// </summary>
        public static BindableProperty EndColorProperty = BindableProperty.Create(nameof(EndColor),
           typeof(Color),
           typeof(GradientCircle),
           Color.White,
           BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
            {
                var control = bindable as GradientCircle;
                control.EndColor = (Color)newValue;
            });

        /// <summary>
        /// Gets or sets end color
        /// </summary>
        public Color EndColor
        {
            get { return (Color)this.GetValue(EndColorProperty); }
            set
            {
                this.SetValue(EndColorProperty, value);
                this.Invalidate();
            }
        }

        /// <summary>
        /// Bindable property orientation
        /// </summary>
        public static BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation),
           typeof(OrientationValues),
           typeof(GradientCircle),
           OrientationValues.Horizontal,
           BindingMode.TwoWay,
           null,
           (bindable, oldValue, newValue) =>
           {
               var control = bindable as GradientCircle;
               // The incoming value is turned into its name text and parsed back into
               // OrientationValues before it reaches the setter.
               control.Orientation = (OrientationValues)System.Enum.Parse(typeof(OrientationValues), newValue.ToString());
           });

        /// <summary>
        /// Gets or sets orientation
        /// </summary>
        public OrientationValues Orientation
        {
            // The stored value is read back through its name text, so the getter always yields an
            // OrientationValues member parsed from that name.
            get { return (OrientationValues)System.Enum.Parse(typeof(OrientationValues), this.GetValue(OrientationProperty).ToString()); }
            set
            {
                this.SetValue(OrientationProperty, value);
                this.Invalidate();
            }
        }

        /// <summary>
        /// Bindable property border width
        /// </summary>
        public static BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth),
           typeof(int),
           typeof(GradientCircle),
           0,
           BindingMode.TwoWay,
           null,
           (bindable, oldValue, newValue) =>
           {
               var control = bindable as GradientCircle;
               control.BorderWidth = (int)newValue;
           });

        /// <summary>
        /// Gets or sets border width
        /// </summary>
        public int BorderWidth
        {
            // Draw adds an outline only when this is above zero; 0 (the default) or a negative
            // width leaves the ellipse without a border.
            get { return (int)this.GetValue(BorderWidthProperty); }
            set
            {
                this.SetValue(BorderWidthProperty, value);
                this.Invalidate();
            }
        }

        /// <summary>
        /// Bindable property border color
        /// </summary>
        public static BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor),
           typeof(Color),
           typeof(GradientCircle),
           Color.Black,
           BindingMode.TwoWay,
           null, (bindable, oldValue, newValue) =>
           {
               var control = bindable as GradientCircle;
               control.BorderColor = (Color)newValue;
           });

        /// <summary>
        /// Gets or sets border color
        /// </summary>
        public Color BorderColor
        {
            get { return (Color)this.GetValue(BorderColorProperty); }
            set
            {
                this.SetValue(BorderColorProperty, value);
                this.Invalidate();
            }
        }

        /// <summary>
        /// Bindable property radial radius
        /// </summary>
        public static BindableProperty RadialRadiusProperty = BindableProperty.Create(nameof(RadialRadius),
           typeof(double),
           typeof(GradientCircle),
           0.5d,
           BindingMode.TwoWay,
           null,
           (bindable, oldValue, newValue) =>
           {
               var control = bindable as GradientCircle;
               control.RadialRadius = (double)newValue;
           });

        /// <summary>
        /// Gets or sets radial radius
        /// </summary>
        public double RadialRadius
        {
            // Draw passes this as both the width and height of the radial brush size, in the same
            // 0-to-1 units as the brush centre at (0.5, 0.5); the default 0.5 reaches from the
            // centre to the edge of the rect.
            get { return (double)this.GetValue(RadialRadiusProperty); }
            set
            {
                this.SetValue(RadialRadiusProperty, value);
                this.Invalidate();
            }
        }

        /// <summary>
        /// Base constructor
        /// </summary>
        public GradientCircle() : base()
        {
            // A transparent background leaves the area of the rect outside the ellipse
            // see-through.
            this.BackgroundColor = Color.Transparent;
        }

        /// <summary>
        /// On property changed
        /// </summary>
        /// <param name="propertyName">Property name</param>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Any property change, including inherited ones such as size, requests a repaint, so
            // the ellipse follows new bounds as well as new colours.
            this.Invalidate();
        }

        /// <summary>
        /// Draw method override that generates a gradient circle / or a ellipse
        /// </summary>
        /// <param name="canvas">Canvas</param>
        /// <param name="rect">Rectangle</param>
        public override void Draw(ICanvas canvas, Rect rect)
        {
            base.Draw(canvas, rect);

            // Forcing the background transparent again before painting keeps the corners outside
            // the ellipse clear even if the background was changed after construction.
            this.BackgroundColor = Color.Transparent;

            GradientBrush color = null;

            // Brush points are in 0-to-1 units across the rect: (0.5, 0.5) is its centre and (1,
            // 1) its far corner.
            if (this.Orientation == OrientationValues.Radial)
            {
                color = new RadialGradientBrush(new NGraphics.Point(0.5, 0.5), new Size(this.RadialRadius), this.StartColor.ToNGGraphicsColor(), this.EndColor.ToNGGraphicsColor());
            }
            else if (this.Orientation == OrientationValues.DiagonalUp || this.Orientation == OrientationValues.DiagonalDown)
            {
                // DiagonalUp runs from (0, 1) to (1, 0), bottom-left to top-right with y growing
                // downward; DiagonalDown runs from (0, 0) to (1, 1), top-left to bottom-right.
                color = new LinearGradientBrush((this.Orientation == OrientationValues.DiagonalUp) ? Point.OneY : Point.Zero, (this.Orientation == OrientationValues.DiagonalUp) ? Point.OneX : new Point(1, 1), this.StartColor.ToNGGraphicsColor(), this.EndColor.ToNGGraphicsColor());
            }
            else
            {
                // Horizontal runs from (0, 0) to (1, 0), left to right; every other value reaching
                // this branch runs from (0, 0) to (0, 1), top to bottom.
                color = new LinearGradientBrush(Point.Zero, this.Orientation == OrientationValues.Horizontal ? Point.OneX : Point.OneY, this.StartColor.ToNGGraphicsColor(), this.EndColor.ToNGGraphicsColor());
            }

            Pen borderPen = null;
            // With no pen, DrawEllipse only fills and draws no outline.
            if (this.BorderWidth > 0)
            {
                borderPen = new Pen(this.BorderColor.ToNGGraphicsColor(), this.BorderWidth);
            }

            // The ellipse fills the whole rect, so it is a true circle only when the rect is
            // square.
            canvas.DrawEllipse(rect, borderPen, color);
        }
    }
}
