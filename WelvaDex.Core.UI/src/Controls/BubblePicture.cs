/*
 * Shows an image inside a speech-bubble frame. A Grid stacks a loading spinner, a cached image and
 * a mask view. The mask paints BackgroundColor over everything outside a rounded rectangle with a
 * small tail at its lower left. BackgroundColor, CornerRadius and Padding are read only by the
 * mask's drawing function and the spinner setup, and each of their setters calls Invalidate on the
 * control. Source is handed on to the cached image. The spinner turns on when the image's binding
 * context changes and off when the image reports a successful load.
 */
using WelvaDex.Core.UI.Extensions;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using NControl.Abstractions;
using NGraphics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;
using Point = NGraphics.Point;
using Rect = NGraphics.Rect;
using ImageSourceConverter = FFImageLoading.Forms.ImageSourceConverter;

namespace WelvaDex.Core.UI.Controls
{
    public class BubblePicture : NControlView
    {
        protected readonly ActivityIndicator activityIndicator;
        protected readonly NControlView mask;
        protected readonly CachedImage avatarImage;

        /// <summary>
        /// A binding or direct SetValue runs this callback, which calls the property setter. The
        /// setter's own SetValue sees an equal value and raises no further change, so the round
        /// trip stops after one pass and still reaches Invalidate.
        /// </summary>
        public static BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(BubblePicture), Color.White, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
        {
            if (bindable as BubblePicture is BubblePicture control)
            {
                control.BackgroundColor = (Color)newValue;
            }
        });

        public static BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(int), typeof(BubblePicture), 10, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
        {
            if (bindable as BubblePicture is BubblePicture control)
            {
                control.CornerRadius = (int)newValue;
            }
        });

       
        /// <summary>
        /// Default 5 on every side; this sets how wide a band of BackgroundColor the mask paints
        /// around the picture.
        /// </summary>
        public static BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(BubblePicture), new Thickness(5), BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
        {
            if (bindable as BubblePicture is BubblePicture control)
            {
                control.Padding = (Thickness)newValue;
            }
        });

        /// <summary>
        /// Same round trip as the other properties; for bound values this is what carries the new
        /// source on to avatarImage.
        /// </summary>
        public static BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(BubblePicture), default(ImageSource), BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
        {
            ((BubblePicture)bindable).Source = (ImageSource)newValue;
        });

        public Color BackgroundColor
        {
            get { return (Color)GetValue(BackgroundColorProperty); }
            set
            {
                SetValue(BackgroundColorProperty, value);
                this.Invalidate();
            }
        }

        public int CornerRadius
        {
            get { return (int)GetValue(CornerRadiusProperty); }
            set
            {
                SetValue(CornerRadiusProperty, value);
                this.Invalidate();
            }
        }

        /// <summary>
        /// Hides the base Padding, which the constructor sets to zero. This value is not applied as
        /// layout padding; it sizes the masked border and, once at construction, the spinner's
        /// bottom margin.
        /// </summary>
        public new Thickness Padding
        {
            get { return (Thickness)GetValue(PaddingProperty); }
            set
            {
                SetValue(PaddingProperty, value);
                this.Invalidate();
            }
        }

        [TypeConverter(typeof(ImageSourceConverter))]
        public new ImageSource Source
        {
            get
            {
                return (ImageSource)GetValue(SourceProperty);
            }
            set
            {
                SetValue(SourceProperty, value);
                avatarImage.Source = value;
                this.Invalidate();
            }
        }

       
        public BubblePicture()
        {
            base.Padding = new Thickness(0);
            Margin = new Thickness(0);

            var grid = new Grid()
            {
                Padding = 0,
                ColumnSpacing = 0,
                RowSpacing = 0
            };

            // Padding is read once here, so with the default it gives a bottom margin of 10 + 5 =
            // 15. Later Padding changes do not move the spinner.
            activityIndicator = new ActivityIndicator()
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Color = Color.FromHex("#BBBBBB"),
                HeightRequest = 50,
                WidthRequest = 50,
                Margin = new Thickness(0, 0, 0, 10 + Padding.Bottom)
            };

            avatarImage = new CachedImage()
            {
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(2)
            };

            // UI properties must be changed on the main thread, hence the marshalling. The spinner
            // then stays visible until Success fires.
            avatarImage.BindingContextChanged += (sender, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    activityIndicator.IsVisible = activityIndicator.IsRunning = true;
                });
            };

            avatarImage.Success += (sender, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    activityIndicator.IsVisible = activityIndicator.IsRunning = false;
                });
            };

            // Drawn on top of the image, this view covers the padding border and everything
            // outside the bubble outline with BackgroundColor. What stays uncovered is the rounded
            // body and its tail.
            mask = new NControlView
            {
                DrawingFunction = (canvas, rect) =>
                {
                    var rectBrush = new SolidBrush(BackgroundColor.ToNGGraphicsColor());

                    // Four bands, each as thick as the matching Padding side, cover the border on
                    // the top, right, left and bottom. NGraphics Rect takes x, y, width, height.
                    canvas.DrawRectangle(new Rect(0, 0, rect.Width, Padding.Top), null, rectBrush);
                    canvas.DrawRectangle(new Rect(rect.Width - Padding.Right, 0, rect.Width, rect.Height), null, rectBrush);
                    canvas.DrawRectangle(new Rect(0, 0, Padding.Left, rect.Height), null, rectBrush);
                    canvas.DrawRectangle(new Rect(0, rect.Height - Padding.Bottom, rect.Width, rect.Height), null, rectBrush);

                    // Fills the top-left wedge outside a rounded corner. The path runs from the
                    // square corner along the top edge by CornerRadius, curves back down the left
                    // edge with the square corner as a control point, and closes at the start.
                    canvas.DrawPath(new PathOp[]
                    {
                        new MoveTo(Padding.Left, Padding.Top),
                        new LineTo(new Point(CornerRadius + Padding.Left, Padding.Top)),
                        new CurveTo(new Point(CornerRadius + Padding.Left, Padding.Top), new Point(Padding.Left, Padding.Top), new Point(Padding.Left, CornerRadius + Padding.Top)),
                        new ClosePath()
                    }, pen: null, brush: rectBrush);

                    // Same wedge for the top-right corner, mirrored from the right padding edge.
                    canvas.DrawPath(new PathOp[]
                    {
                        new MoveTo(rect.Width - CornerRadius - Padding.Right, Padding.Top),
                        new CurveTo(new Point(rect.Width - CornerRadius - Padding.Right, Padding.Top), new Point(rect.Width - Padding.Right, Padding.Top), new Point(rect.Width - Padding.Right, CornerRadius + Padding.Top)),
                        new LineTo(new Point(rect.Width - Padding.Right, Padding.Top)),
                        new ClosePath()
                    }, pen: null, brush: rectBrush);

                    // Fills everything below the bubble body. The body ends 15 units above the
                    // bottom padding, and its lower corners are rounded like the top ones. A tail
                    // drops at x = L+R+5, dips about 7 units, and slants back up to x = L+R+15.
                    // With the defaults (CornerRadius 10, Padding 5) and a height of 100, the
                    // body's bottom edge is at y = 80. The tail hangs from x = 20 down to y = 87
                    // and rejoins the edge at x = 30.
                    canvas.DrawPath(new PathOp[]
                    {
                        new MoveTo(Padding.Left, rect.Height - Padding.Bottom),
                        new LineTo(Padding.Left, rect.Height - (CornerRadius+15) - Padding.Bottom),
                        new CurveTo(new Point(Padding.Left, rect.Height - (CornerRadius+15) - Padding.Bottom), new Point(Padding.Left, rect.Height - 15 - Padding.Bottom), new Point(CornerRadius + Padding.Left, rect.Height - 15 - Padding.Bottom)),
                        new LineTo(CornerRadius + 5 + Padding.Left, rect.Height - 15 - Padding.Bottom),
                        new LineTo(CornerRadius + 5 + Padding.Left, rect.Height - 8 - Padding.Bottom),
                        new CurveTo(new Point(CornerRadius + 5 + Padding.Left, rect.Height - 8 - Padding.Bottom), new Point(CornerRadius + 5 + Padding.Left, rect.Height - 1 - Padding.Bottom), new Point(CornerRadius + 7 + Padding.Left, rect.Height - 8 - Padding.Bottom)),
                        new LineTo(CornerRadius + 15 + Padding.Left, rect.Height - 15 - Padding.Bottom),
                        new LineTo(rect.Width - CornerRadius - Padding.Right, rect.Height - 15 - Padding.Bottom),
                        new CurveTo(new Point(rect.Width - CornerRadius - Padding.Right, rect.Height - 15 - Padding.Bottom), new Point(rect.Width - Padding.Right, rect.Height - 15 - Padding.Bottom), new Point(rect.Width - Padding.Right, rect.Height - 15 - CornerRadius - Padding.Bottom)),
                        new LineTo(rect.Width - Padding.Right, rect.Height - Padding.Bottom),
                        new ClosePath()
                    }, pen: null, brush: rectBrush);
                }
            };

            // Children added later draw on top. The mask therefore covers the image, and the image
            // covers the spinner.
            grid.Children.Add(activityIndicator);
            grid.Children.Add(avatarImage);
            grid.Children.Add(mask);

       
            // Copies the default White into the view's own background once. Later BackgroundColor
            // changes only reach the mask drawing.
            base.BackgroundColor = BackgroundColor; 
            Content = grid;
        }
    
    }
   
}
