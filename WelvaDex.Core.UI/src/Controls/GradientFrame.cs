/*
 * Draws a rounded rectangle filled with a radial, diagonal, horizontal or vertical gradient
 * between two colors, or with a plain color taken from BackgroundColor, and optionally a solid
 * border. Each bindable property passes changes to its CLR setter through propertyChanged, and the
 * setters call Invalidate so that Draw runs again. Draw picks a brush from StartColor, EndColor
 * and Orientation. When a border is set, it first fills the full rounded outline with BorderColor.
 * It then fills an inner rounded path, inset by BorderWidth, with the chosen brush, so the border
 * shows only as the ring left between the two paths.
 */
using System;
using System.Runtime.CompilerServices;
using WelvaDex.Core.UI.Extensions;
using WelvaDex.Core.UI.Utils;
using NGraphics;
using Xamarin.Forms;
using Rectangle = NGraphics.Rect;
using Color = Xamarin.Forms.Color;
using Point = NGraphics.Point;
using Size = NGraphics.Size;
using Brush = NGraphics.Brush;
using GradientBrush = NGraphics.GradientBrush;
using LinearGradientBrush = NGraphics.LinearGradientBrush;
using RadialGradientBrush = NGraphics.RadialGradientBrush;

namespace WelvaDex.Core.UI.Controls
{
    public class GradientFrame : TappeableNControlView
    {
        /// <summary>
        /// Two Transparent defaults mean no gradient: Draw builds a gradient brush only when both
        /// StartColor and EndColor are not Transparent.
        /// </summary>
        public static BindableProperty StartColorProperty =
            BindableProperty.Create(
                "StartColor", typeof(Color), typeof(GradientFrame),
                Color.Transparent,
                propertyChanged: (bindable, oldValue, newValue) => (bindable as GradientFrame).StartColor = (Color)newValue);
        public Color StartColor
        {
            get { return (Color)GetValue(StartColorProperty); }
            set
            {
                // SetValue fires propertyChanged, which calls this setter again with the same
                // value; this check ends that round trip without a second Invalidate.
                if (value != this.StartColor)
                {
                    SetValue(StartColorProperty, value);
                    this.Invalidate();
                }                
            }
        }

        public static BindableProperty EndColorProperty =
            BindableProperty.Create(
                "EndColor", typeof(Color), typeof(GradientFrame),
                Color.Transparent,
                propertyChanged: (bindable, oldValue, newValue) => (bindable as GradientFrame).EndColor = (Color)newValue);
        public Color EndColor
        {
            get { return (Color)GetValue(EndColorProperty); }
            set
            {
                if (value != this.EndColor)
                {
                    SetValue(EndColorProperty, value);
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Both the callback and the getter turn the stored value into text and parse it back with
        /// Enum.Parse, which throws if the text is neither a member name nor a number.
        /// </summary>
        public static BindableProperty OrientationProperty =
            BindableProperty.Create(
                "Orientation", typeof(OrientationValues), typeof(GradientFrame),
                OrientationValues.Horizontal,
                propertyChanged: (bindable, oldValue, newValue) => (bindable as GradientFrame).Orientation = (OrientationValues)Enum.Parse(typeof(OrientationValues), newValue.ToString()));
        public OrientationValues Orientation
        {
            get { return (OrientationValues)Enum.Parse(typeof(OrientationValues), GetValue(OrientationProperty).ToString()); }
            set
            {
                // There is no equality check here, so the repeat call that comes back from
                // propertyChanged invalidates a second time.
                SetValue(OrientationProperty, value);
                this.Invalidate();
            }
        }

        /// <summary>
        /// The value is used directly as a coordinate offset in both Draw paths, so it is in the
        /// same units as the drawing rect.
        /// </summary>
        public static BindableProperty CornerRadiusProperty =
            BindableProperty.Create(
                "CornerRadius", typeof(int), typeof(GradientFrame),
                0,
                propertyChanged: (bindable, oldValue, newValue) => (bindable as GradientFrame).CornerRadius = (int)newValue);
        public int CornerRadius
        {
            get { return (int)GetValue(CornerRadiusProperty); }
            set
            {
                SetValue(CornerRadiusProperty, value);
                this.Invalidate();
            }
        }

        public static BindableProperty BorderWidthProperty =
            BindableProperty.Create(
                "BorderWidth", typeof(int), typeof(GradientFrame),
                0,
                propertyChanged: (bindable, oldValue, newValue) => (bindable as GradientFrame).BorderWidth = (int)newValue);
        public int BorderWidth
        {
            get { return (int)GetValue(BorderWidthProperty); }
            set
            {
                SetValue(BorderWidthProperty, value);
                this.Invalidate();
            }
        }
        public static BindableProperty BorderColorProperty = 
            BindableProperty.Create(
                "BorderColor", typeof(Color), typeof(GradientFrame), 
                Color.Transparent, 
                propertyChanged:(bindable, oldValue, newValue) => (bindable as GradientFrame).BorderColor = (Color)newValue);
        public Color BorderColor 
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set
            {
                if (value != this.BorderColor)
                {
                    SetValue(BorderColorProperty, value);
                    this.Invalidate();
                }                
            }
        }

        /// <summary>
        /// This becomes the Size of the radial brush centred at (.5, .5), on the same 0-to-1 scale
        /// that the linear brushes use for their end points.
        /// </summary>
        public static BindableProperty RadiusProperty =
                BindableProperty.Create(
                    "Radius", typeof(double), typeof(GradientFrame),
                    0.5d,
                    propertyChanged: (bindable, oldValue, newValue) => (bindable as GradientFrame).Radius = (double)newValue);
        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            set
            {
                SetValue(RadiusProperty, value);
                this.Invalidate();
            }
        }

        /// <summary>
        /// Holds the background color that Draw takes out of BackgroundColor; while it stays
        /// Transparent, no plain fill is drawn.
        /// </summary>
        private Color fillColor = Color.Transparent;

        public GradientFrame() : base()
        {
            // Keeps the view itself from painting a square background behind the rounded path; any
            // color set later is moved into fillColor by Draw.
            this.BackgroundColor = Color.Transparent;
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // A new Content can change the size the frame needs, so measure is invalidated as well
            // as the drawing.
            if (propertyName == nameof(this.Content))
            {
                this.InvalidateMeasure();
            }
            this.Invalidate();
        }

        protected override void OnChildMeasureInvalidated()
        {
            base.OnChildMeasureInvalidated();
            // A hidden frame skips the redraw when a child's size changes.
            if (this.IsVisible)
            {
                this.Invalidate();
            }
        }

        public override void Draw(ICanvas canvas, Rectangle rect)
        {
            base.Draw(canvas, rect);

            // Moving the color into fillColor and resetting BackgroundColor stops the platform
            // from painting square corners under the rounded path. Setting BackgroundColor again
            // later repeats this handover on the next Draw. The reset itself raises
            // OnPropertyChanged, which invalidates again.
            if (this.BackgroundColor != Color.Transparent)
            {
                this.fillColor = this.BackgroundColor;
                this.BackgroundColor = Color.Transparent;
            }
            var currentBackgroundColor = this.fillColor;

            // Stays null unless both colors are non-Transparent; a null brush makes the inner path
            // fall back to fillColor.
            GradientBrush brush = null;
            if (this.EndColor != Color.Transparent 
                && this.StartColor != Color.Transparent 
                && this.Orientation == OrientationValues.Radial)
            {
                brush = new RadialGradientBrush(
                    new Point(.5, .5), new Size(this.Radius),
                    startColor: this.StartColor.ToNGGraphicsColor(),
                    endColor: this.EndColor.ToNGGraphicsColor()
                );
            }
            else if (this.StartColor != Color.Transparent 
                && this.EndColor != Color.Transparent 
                && (this.Orientation == OrientationValues.DiagonalUp || this.Orientation == OrientationValues.DiagonalDown))
            {
                // DiagonalUp runs from (0,1) to (1,0), bottom-left to top-right; DiagonalDown runs
                // from (0,0) to (1,1).
                brush = new LinearGradientBrush(
                    startPoint: this.Orientation == OrientationValues.DiagonalUp ? Point.OneY : Point.Zero,
                    endPoint: this.Orientation == OrientationValues.DiagonalUp ? Point.OneX : new Point(1, 1),
                    startColor: this.StartColor.ToNGGraphicsColor(),
                    endColor: this.EndColor.ToNGGraphicsColor()
                );
            }
            else if (this.StartColor != Color.Transparent && this.EndColor != Color.Transparent)
            {
                // Horizontal ends at (1,0); any other orientation that reaches this branch ends at
                // (0,1), giving a top-to-bottom gradient.
                brush = new LinearGradientBrush(
                    startPoint: Point.Zero,
                    endPoint: this.Orientation == OrientationValues.Horizontal ? 
                                    Point.OneX : Point.OneY,
                    startColor: this.StartColor.ToNGGraphicsColor(),
                    endColor: this.EndColor.ToNGGraphicsColor()
                );
            }
            
            // The border is not a stroke: the whole outline is filled with BorderColor, and the
            // inner fill drawn next covers all of it except a band BorderWidth wide.
            if (this.BorderWidth > 0 && this.BorderColor != Color.Transparent)
            {
                // Each CurveTo has its control points at the end of the straight edge and at the
                // rect corner, which rounds the corner over CornerRadius. Example: with a width of
                // 100 and CornerRadius 8, the top edge runs from (8,0) to (92,0), then curves via
                // (100,0) to (100,8). With CornerRadius 0, every curve shrinks to a point and the
                // shape is a plain rectangle.
                canvas.DrawPath(new PathOp[] {
                    new MoveTo(this.CornerRadius, 0),
                    new LineTo(rect.Width - this.CornerRadius, 0),
                    new CurveTo(new Point(rect.Width - this.CornerRadius, 0),
                                new Point(rect.Width, 0),
                                new Point(rect.Width, this.CornerRadius)),
                    new LineTo(rect.Width, rect.Height - this.CornerRadius),
                    new CurveTo(new Point(rect.Width, rect.Height - this.CornerRadius),
                                new Point(rect.Width, rect.Height),
                                new Point(rect.Width - this.CornerRadius, rect.Height)),
                    new LineTo(this.CornerRadius, rect.Height),
                    new CurveTo(new Point(this.CornerRadius, rect.Height),
                                new Point(0, rect.Height),
                                new Point(0, rect.Height - this.CornerRadius)),
                    new LineTo(0, this.CornerRadius),
                    new CurveTo(new Point(0, this.CornerRadius),
                                new Point(0, 0),
                                new Point(this.CornerRadius, 0)),
                    new ClosePath()
                },
                brush: new SolidBrush(this.BorderColor.ToNGGraphicsColor())
                );
            }

            // Falls back in this order: the gradient, then a solid fillColor, then a null brush,
            // which draws the path with no fill.
            Brush colorBrush = brush != null ? brush :
                currentBackgroundColor != Color.Transparent ?
                    new SolidBrush() { Color = currentBackgroundColor.ToNGGraphicsColor() } :
                    (Brush)null;

            // Every edge is moved inward by BorderWidth. Example: with a width of 100, BorderWidth
            // 2 and CornerRadius 8, the top edge runs from (10,2) to (90,2).
            canvas.DrawPath(new PathOp[] {
                new MoveTo(this.CornerRadius + this.BorderWidth, this.BorderWidth),                
                new LineTo(rect.Width - this.CornerRadius - this.BorderWidth, this.BorderWidth),
                new CurveTo(new Point(rect.Width - this.CornerRadius - this.BorderWidth, this.BorderWidth),
                            new Point(rect.Width - this.BorderWidth, this.BorderWidth),
                            new Point(rect.Width - this.BorderWidth, this.CornerRadius)),
                new LineTo(rect.Width - this.BorderWidth, rect.Height - this.CornerRadius - this.BorderWidth),
                new CurveTo(new Point(rect.Width - this.BorderWidth, rect.Height - this.CornerRadius - this.BorderWidth),
                            new Point(rect.Width - this.BorderWidth, rect.Height - this.BorderWidth),
                            new Point(rect.Width - this.BorderWidth - this.CornerRadius, rect.Height - this.BorderWidth)),
                new LineTo(this.CornerRadius + this.BorderWidth, rect.Height - this.BorderWidth),
                new CurveTo(new Point(this.CornerRadius + this.BorderWidth, rect.Height - this.BorderWidth),
                            new Point(this.BorderWidth, rect.Height - this.BorderWidth),
                            new Point(this.BorderWidth, rect.Height - this.BorderWidth - this.CornerRadius)),
                new LineTo(this.BorderWidth, this.CornerRadius),
                new CurveTo(new Point(this.BorderWidth, this.CornerRadius),
                            new Point(this.BorderWidth, this.BorderWidth),
                            new Point(this.CornerRadius, this.BorderWidth)),
                new ClosePath()
            },
            brush: colorBrush);
        }
    }
}
