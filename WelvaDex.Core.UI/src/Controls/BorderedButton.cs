/*
 * Draws a button-style outline: a rounded rectangle stroked in a chosen color and width, with a
 * clear fill. Each BindableProperty's change callback writes the new value back through the
 * matching CLR property. That setter stores the value and calls Invalidate, so values from
 * bindings, styles or code all lead to a redraw. Draw reads BorderWidth, BorderColor and
 * CornerRadius at draw time and builds the path from the rectangle it is given.
 */
using NControl.Abstractions;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using NGraphics;
using WelvaDex.Core.UI.Extensions;
using Color = Xamarin.Forms.Color;
using Point = NGraphics.Point;
using Rect = NGraphics.Rect;

namespace WelvaDex.Core.UI.Controls
{
    public class BorderedButton : NControlView
    {
        #region Binding properties

        /// <summary>
        /// The callback routes through the BorderWidth setter so that a value arriving from a
        /// binding also triggers Invalidate; the two properties below follow the same pattern.
        /// </summary>
        public static BindableProperty BorderWidthProperty = BindableProperty.Create(
            propertyName: "BorderWidth",
            returnType: typeof(int),
            declaringType: typeof(BorderedButton),
            defaultValue: default(int),
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                (bindable as BorderedButton).BorderWidth = (int)newValue;
            });

        public static BindableProperty BorderColorProperty = BindableProperty.Create(
            propertyName: "BorderColor",
            returnType: typeof(Color),
            declaringType: typeof(BorderedButton),
            defaultValue: Color.Black,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                (bindable as BorderedButton).BorderColor = (Color)newValue;
            });

        /// <summary>
        /// The default of 0 collapses every corner curve onto the corner point, which gives square
        /// corners.
        /// </summary>
        public static BindableProperty CornerRadiusProperty = BindableProperty.Create(
            propertyName: "CornerRadius",
            returnType: typeof(int),
            declaringType: typeof(BorderedButton),
            defaultValue: default(int),
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                (bindable as BorderedButton).CornerRadius = (int)newValue;
            });

        #endregion

        #region Bindable values

        public int BorderWidth
        {
            get { return (int)this.GetValue(BorderWidthProperty); }
            set
            {
                this.SetValue(BorderWidthProperty, value);
                this.Invalidate();
            }
        }

        public Color BorderColor
        {
            get { return (Color)this.GetValue(BorderColorProperty); }
            set
            {
                this.SetValue(BorderColorProperty, value);
                this.Invalidate();
            }
        }

        public int CornerRadius
        {
            get { return (int)this.GetValue(CornerRadiusProperty); }
            set
            {
                this.SetValue(CornerRadiusProperty, value);
                this.Invalidate();
            }
        }

        #endregion

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Only a switch to visible forces a redraw; hiding the view triggers nothing here.
            if (propertyName == "IsVisible")
            {
                if (this.IsVisible)
                {
                    this.Invalidate();
                }
            }
        }

        public override void Draw(ICanvas canvas, Rect rect)
        {
            base.Draw(canvas, rect);

            // The view's own background is forced to transparent on every draw, so only the
            // stroked outline shows and any BackgroundColor set from outside is replaced at the
            // next draw.
            this.BackgroundColor = Color.Transparent;

            var backcolor = this.BorderColor;
            var borderPen = new Pen(this.BorderColor.ToNGGraphicsColor(), this.BorderWidth);

            var x = this.CornerRadius;

            // Four lines and four curves trace the outline from the end of the top-left corner.
            // Each CurveTo uses its start point and the rectangle corner as control points to bend
            // a corner of radius x. For a 100 by 40 rect with x = 8, the top runs from (8,0) to
            // (92,0), curves to (100,8), and the right side runs down to (100,32). The
            // Colors.Clear brush means only the pen is painted.
            canvas.DrawPath(
                      new PathOp[]
                      {
                            new MoveTo(x, 0),
                            new LineTo(rect.Width - x, 0),
                            new CurveTo(new Point(rect.Width - x, 0), new Point(rect.Width, 0), new Point(rect.Width, x)),
                            new LineTo(rect.Width, rect.Height - x),
                            new CurveTo(new Point(rect.Width, rect.Height - x), new Point(rect.Width, rect.Height), new Point(rect.Width - x, rect.Height)),
                            new LineTo(x, rect.Height),
                            new CurveTo(new Point(x, rect.Height), new Point(0, rect.Height), new Point(0, rect.Height - x)),
                            new LineTo(0, x),
                            new CurveTo(new Point(0, x), new Point(0, 0), new Point(x, 0)),
                            new ClosePath()
                      },
                      borderPen,
                      new SolidBrush(Colors.Clear));
        }
    }
}
