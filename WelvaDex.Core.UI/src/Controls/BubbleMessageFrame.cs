/*
 * Draws a chat-style speech bubble: a body with rounded corners and a 10-unit tail reaching down
 * to one bottom corner. The bubble is filled with a solid color or a two-color linear gradient and
 * is optionally outlined. Nine bindable properties select the fill kind, gradient axis, tail side,
 * corner radius, colors and border width. Each change callback writes through a CLR setter that
 * stores the value and calls Invalidate. Draw reads every setting at draw time, picks the brush
 * and pen, sets the padding, and builds one of two paths depending on Direction.
 */
using NControl.Abstractions;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using NGraphics;
using WelvaDex.Core.UI.Extensions;
using Color = Xamarin.Forms.Color;
using Point = NGraphics.Point;
using Size = NGraphics.Size;
using Brush = NGraphics.Brush;
using LinearGradientBrush = NGraphics.LinearGradientBrush;

namespace WelvaDex.Core.UI.Controls
{
    public class BubbleMessageFrame : NControlView
    {
        #region Binding properties

        /// <summary>
        /// Only BackgroundKind.gradient selects the gradient brush in Draw. Any other value fills
        /// with BubbleColor, so the gradient colors have no effect unless this is set to gradient.
        /// </summary>
        public static BindableProperty BackgroundTypeProperty = BindableProperty.Create(
            propertyName: "BackgroundType",
            returnType: typeof(BackgroundKind),
            declaringType: typeof(BubbleMessageFrame),
            defaultValue: BackgroundKind.solid,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                (bindable as BubbleMessageFrame).BackgroundType = (BackgroundKind)newValue;
            });

        /// <summary>
        /// Read only when BackgroundType is gradient: vertical ends the gradient at Point.OneY, and
        /// every other value ends it at Point.OneX.
        /// </summary>
        public static BindableProperty GradientDirectionProperty = BindableProperty.Create(
            propertyName: "GradientDirection",
            returnType: typeof(GradientDirectionKind),
            declaringType: typeof(BubbleMessageFrame),
            defaultValue: GradientDirectionKind.vertical,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                (bindable as BubbleMessageFrame).GradientDirection = (GradientDirectionKind)newValue;
            });

        /// <summary>
        /// Chooses which bottom corner carries the tail: left puts the tail tip at the bottom-right
        /// corner of the rect, and any other value puts it at the bottom-left.
        /// </summary>
        public static BindableProperty DirectionProperty = BindableProperty.Create(
            propertyName: "Direction",
            returnType: typeof(BubbleDirection),
            declaringType: typeof(BubbleMessageFrame),
            defaultValue: BubbleDirection.left,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                (bindable as BubbleMessageFrame).Direction = (BubbleDirection)newValue;
            });

        /// <summary>
        /// The default radius of 10 is used as given for every rounded corner of the body; the
        /// corner holding the tail is drawn without rounding.
        /// </summary>
        public static BindableProperty CornerRadiusProperty = BindableProperty.Create(
            propertyName: "CornerRadius",
            returnType: typeof(int),
            declaringType: typeof(BubbleMessageFrame),
            defaultValue: 10,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                (bindable as BubbleMessageFrame).CornerRadius = (int)newValue;
            });

        /// <summary>
        /// Used only when BackgroundType is not gradient.
        /// </summary>
        public static BindableProperty BubbleColorProperty = BindableProperty.Create(
            propertyName: "BubbleColor",
            returnType: typeof(Color),
            declaringType: typeof(BubbleMessageFrame),
            defaultValue: Color.White,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                (bindable as BubbleMessageFrame).BubbleColor = (Color)newValue;
            });

        public static BindableProperty BorderColorProperty = BindableProperty.Create(
            propertyName: "BorderColor",
            returnType: typeof(Color),
            declaringType: typeof(BubbleMessageFrame),
            defaultValue: Color.White,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                (bindable as BubbleMessageFrame).BorderColor = (Color)newValue;
            });

        /// <summary>
        /// The default of 0 makes Draw pass no pen, so the bubble is painted without an outline
        /// until a width is set.
        /// </summary>
        public static BindableProperty BorderWidthProperty = BindableProperty.Create(
            propertyName: "BorderWidth",
            returnType: typeof(int),
            declaringType: typeof(BubbleMessageFrame),
            defaultValue: default(int),
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                (bindable as BubbleMessageFrame).BorderWidth = (int)newValue;
            });

        public static BindableProperty GradientStartColorProperty = BindableProperty.Create(
            propertyName: "GradientStartColor",
            returnType: typeof(Color),
            declaringType: typeof(BubbleMessageFrame),
            defaultValue: Color.White,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                (bindable as BubbleMessageFrame).GradientStartColor = (Color)newValue;
            });

        public static BindableProperty GradientEndColorProperty = BindableProperty.Create(
            propertyName: "GradientEndColor",
            returnType: typeof(Color),
            declaringType: typeof(BubbleMessageFrame),
            defaultValue: Color.White,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                (bindable as BubbleMessageFrame).GradientEndColor = (Color)newValue;
            });

        #endregion 

        #region Bindable values 
        public BackgroundKind BackgroundType
        {
            get { return (BackgroundKind)this.GetValue(BackgroundTypeProperty); }
            set
            {
                this.SetValue(BackgroundTypeProperty, value);
                this.Invalidate();
            }
        }

        public GradientDirectionKind GradientDirection
        {
            get { return (GradientDirectionKind)this.GetValue(GradientDirectionProperty); }
            set
            {
                this.SetValue(GradientDirectionProperty, value);
                this.Invalidate();
            }
        }

        public BubbleDirection Direction
        {
            get { return (BubbleDirection)this.GetValue(DirectionProperty); }
            set
            {
                this.SetValue(DirectionProperty, value);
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

        public Color BubbleColor
        {
            get { return (Color)this.GetValue(BubbleColorProperty); }
            set
            {
                this.SetValue(BubbleColorProperty, value);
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

        public int BorderWidth 
        {
            get { return (int)this.GetValue(BorderWidthProperty); }
            set
            {
                this.SetValue(BorderWidthProperty, value);
                this.Invalidate();
            }
        }

        public Color GradientStartColor
        {
            get { return (Color)this.GetValue(GradientStartColorProperty); }
            set
            {
                this.SetValue(GradientStartColorProperty, value);
                this.Invalidate();
            }
        }

        public Color GradientEndColor
        {
            get { return (Color)this.GetValue(GradientEndColorProperty); }
            set
            {
                this.SetValue(GradientEndColorProperty, value);
                this.Invalidate();
            }
        }
        #endregion

        /// <summary>
        /// Builds the fill brush and border pen, then traces the outline as a single path. The body
        /// ends 10 units above rect.Bottom, leaving that band for the tail.
        /// </summary>
        public override void Draw(ICanvas canvas, NGraphics.Rect rect)
        {
            rect.Inflate(new Size(-4));

            Brush Background;

            // The gradient starts at Point.Zero and ends at OneY or OneX, so only the axis changes
            // between the two directions.
            if (BackgroundType == BackgroundKind.gradient)
                Background = new LinearGradientBrush(
                                        NGraphics.Point.Zero,
                                        GradientDirection == GradientDirectionKind.vertical ? NGraphics.Point.OneY : NGraphics.Point.OneX,
                                        this.GradientStartColor.ToNGGraphicsColor(),
                                        this.GradientEndColor.ToNGGraphicsColor());
            else
                Background = new SolidBrush(this.BubbleColor.ToNGGraphicsColor());

            // A zero width yields a null pen, so DrawPath only fills; any nonzero width builds a
            // pen in BorderColor of that width.
            var borderPen = this.BorderWidth == 0 ?
                                    null :
                                    new Pen(this.BorderColor.ToNGGraphicsColor(), this.BorderWidth);

            // Padding is reassigned on every draw. The bottom inset of 25 exceeds the others so
            // laid-out content stays above the 10-unit tail band.
            base.Padding = new Thickness(15,10,15,25);


            if (this.Direction == BubbleDirection.left)
            {
                // Take Left 0, Top 0, Right 200, Bottom 80 and radius 10. The top edge runs from
                // (10,0) to (190,0) and curves to (200,10). The right edge goes straight down to
                // the tail tip at (200,80), then diagonally back to (190,70). The body bottom runs
                // to (10,70), curves to (0,60), climbs to (0,10) and curves back to the start at
                // (10,0), closing the outline without a ClosePath.
                canvas.DrawPath(
                        new PathOp[]
                        {
                                new MoveTo(rect.Left + this.CornerRadius, rect.Top),
                                new LineTo(rect.Right - this.CornerRadius, rect.Top),
                                new CurveTo(new Point(rect.Right - this.CornerRadius, rect.Top), new Point(rect.Right, rect.Top), new Point(rect.Right, rect.Top + this.CornerRadius)),
                                new LineTo(rect.Right, rect.Bottom),
                                new LineTo(rect.Right - 10, rect.Bottom - 10),
                                new LineTo(rect.Left + this.CornerRadius, rect.Bottom - 10),
                                new CurveTo(new Point(rect.Left + this.CornerRadius, rect.Bottom - 10), new Point(rect.Left, rect.Bottom - 10), new Point(rect.Left, rect.Bottom - 10 - this.CornerRadius)),
                                new LineTo(rect.Left, rect.Top + this.CornerRadius),
                                new CurveTo(new Point(rect.Left, rect.Top + this.CornerRadius), new Point(rect.Left, rect.Top), new Point(rect.Left + this.CornerRadius, rect.Top))
                        },
                        borderPen,
                        Background);
            }
            else
            {
                // This mirrors the left case. The right side stops at Bottom - 10 - radius and
                // rounds into the body bottom, which runs left to Left + 10. From there it drops
                // diagonally to the tip at (Left, Bottom) and goes straight up the left edge. With
                // the same 200 by 80 rect and radius 10, the right side ends at (200,60), curves
                // to (190,70), runs to (10,70), drops to (0,80) and climbs to (0,10).
                canvas.DrawPath(
                       new PathOp[]
                       {
                                new MoveTo(rect.Left + this.CornerRadius, rect.Top),
                                new LineTo(rect.Right - this.CornerRadius, rect.Top),
                                new CurveTo(new Point(rect.Right - this.CornerRadius, rect.Top), new Point(rect.Right, rect.Top), new Point(rect.Right, rect.Top + this.CornerRadius)),
                                new LineTo(rect.Right, rect.Bottom - this.CornerRadius - 10),
                                new CurveTo(new Point(rect.Right, rect.Bottom - this.CornerRadius - 10), new Point(rect.Right, rect.Bottom - 10), new Point(rect.Right - this.CornerRadius, rect.Bottom - 10)),
                                new LineTo(rect.Left + 10, rect.Bottom - 10),
                                new LineTo(rect.Left, rect.Bottom),
                                new LineTo(rect.Left, rect.Top + this.CornerRadius),
                                new CurveTo(new Point(rect.Left, rect.Top + this.CornerRadius), new Point(rect.Left, rect.Top), new Point(rect.Left + this.CornerRadius, rect.Top))
                       },
                       borderPen,
                       Background);
            }
        }
    }
}
