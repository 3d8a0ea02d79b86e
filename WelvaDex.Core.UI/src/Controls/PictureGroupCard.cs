/*
 * Shows an image inside a card with rounded corners, a white rounded background and a loading
 * spinner. Source, CornerRadius and TileColor are bindable properties. Their change callbacks
 * route back through the CLR setters, so a binding update and a direct assignment both reach the
 * image, the corner transformation or the background colour. The three children are stacked in one
 * grid cell. The spinner is shown whenever the image's binding context changes and hidden when the
 * image reports a successful load.
 */
using System.Collections.Generic;
using System.Linq;
using WelvaDex.Core.Utils.Device;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using FFImageLoading.Work;
using NControl.Abstractions;
using NGraphics;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using ImageSource = Xamarin.Forms.ImageSource;
using ImageSourceConverter = FFImageLoading.Forms.ImageSourceConverter;
using Point = NGraphics.Point;

namespace WelvaDex.Core.UI.Controls
{
    /// <summary>
    /// Drawing is done by the nested back view's DrawingFunction, not by this view itself.
    /// </summary>
    public class PictureGroupCard : NControlView 
    {
        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set
            {
                // Besides storing the value, the setter passes it to the image and invalidates the
                // view. When the change callback calls this setter with the value it already
                // holds, the callback does not fire again, so the loop stops.
                SetValue(SourceProperty, value);
                groupPicture.Source = value;
                Invalidate();
            }
        }

        public double CornerRadius
        {
            get { return (double)GetValue(CornerRadiusProperty); }
            set
            {
                SetValue(CornerRadiusProperty, value);
                // The radius only reaches the image once WorkBorder copies it into the corner
                // transformation.
                WorkBorder();
            }
        }

        public Color TileColor
        {
            get { return (Color)GetValue(TileColorProperty); }
            set
            {
                SetValue(TileColorProperty, value);
                // The tile colour is applied as this view's background colour.
                BackgroundColor = value;
            }
        }

        protected readonly ActivityIndicator activityIndicator;
        protected readonly NControlView back;
        readonly CachedImage groupPicture;

        /// <summary>
        /// The change callback forwards to the Source setter, which does the real work.
        /// </summary>
        public static BindableProperty SourceProperty = BindableProperty.Create("Source", typeof(ImageSource), typeof(PictureGroupCard), null,
            BindingMode.OneWay, null, (bindable, oldValue, newValue) =>
            {
                var control = (PictureGroupCard)bindable;
                control.Source = (ImageSource)newValue;
            });

        /// <summary>
        /// TwoWay mode with a callback that re-enters the CornerRadius setter.
        /// </summary>
        public static BindableProperty CornerRadiusProperty = BindableProperty.Create("CornerRadius", typeof(double), typeof(PictureGroupCard), 0.0d,
            BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
            {
                var control = (PictureGroupCard)bindable;
                control.CornerRadius = (double)newValue;
            });

        public static BindableProperty TileColorProperty = BindableProperty.Create("TileColor", typeof(Color), typeof(PictureGroupCard), Color.White,
            BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
            {
                var control = (PictureGroupCard)bindable;
                control.TileColor = (Color)newValue;
            });


        public PictureGroupCard()
        {
            var content = new Grid
            {
                Padding = 0,
                ColumnSpacing = 0,
                RowSpacing = 0
            };

            // The spinner sits behind the image in the grid, so a loaded picture covers it.
            activityIndicator = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Color = Color.FromHex("#00c6ff"),
                IsVisible = true
            };

            groupPicture = new CachedImage
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFit,
                DownsampleToViewSize = false,
                Transformations = new List<ITransformation>
                {
                    new CornersTransformation
                    {
                        // CornerRadius still holds its default 0.0 while the constructor runs, so
                        // corners start square until CornerRadius is set.
                        CornersTransformType = CornerTransformType.AllRounded,
                        TopLeftCornerSize = CornerRadius,
                        TopRightCornerSize = CornerRadius,
                        BottomLeftCornerSize = CornerRadius,
                        BottomRightCornerSize = CornerRadius,
                    }
                }
            };

            back = 
                new NControlView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    DrawingFunction = (canvas, rect) =>
                    {
                        // The path traces a rounded rectangle through CornerRadius. Each corner is
                        // a cubic curve whose first control point equals its start point and whose
                        // second sits on the rect corner. It then runs along the full rectangle
                        // edges, and the whole path is filled white with no outline pen.
                        canvas.DrawPath(new PathOp[]
                        {
                            new MoveTo(rect.Left + CornerRadius, rect.Top),
                            new LineTo(rect.Right - CornerRadius, rect.Top), 
                            new CurveTo(new Point(rect.Right - CornerRadius, rect.Top),
                                new Point(rect.Right, rect.Top), new Point(rect.Right, rect.Top + CornerRadius)),
                            new LineTo(rect.Right, rect.Bottom - CornerRadius),
                            new CurveTo(new Point(rect.Right, rect.Bottom - CornerRadius),
                                new Point(rect.Right, rect.Bottom), new Point(rect.Right - CornerRadius, rect.Bottom)),
                            new LineTo(rect.Left + CornerRadius, rect.Bottom), new CurveTo(new Point(rect.Left + CornerRadius, rect.Bottom),
                                new Point(rect.Left, rect.Bottom), new Point(rect.Left, rect.Bottom - CornerRadius)), 
                            new LineTo(rect.Left, rect.Top + CornerRadius), new CurveTo(new Point(rect.Left, rect.Top + CornerRadius),
                                new Point(rect.Left, rect.Top), new Point(rect.Left + CornerRadius, rect.Top)), 
                            new LineTo(rect.Left, rect.Top),
                            new LineTo(rect.Left, rect.Bottom),
                            new LineTo(rect.Right, rect.Bottom), 
                            new LineTo(rect.Right, rect.Top),
                            new LineTo(rect.Left + CornerRadius, rect.Top)
                        }, null, new SolidBrush(Colors.White));
                    }
                };

            // All three children share the single grid cell, and later children are drawn on top
            // of earlier ones: background, then spinner, then picture.
            content.Children.Add(back);
            content.Children.Add(activityIndicator);
            content.Children.Add(groupPicture);

            groupPicture.BindingContextChanged += (sender, e) =>
            {
                var threadProvider = ThreadManagerFactory.Get();
                // If no thread manager is available, the spinner state is left unchanged.
                threadProvider?.PerformOnMainThread(() => activityIndicator.IsVisible = activityIndicator.IsRunning = true);
            };

            groupPicture.Success += (sender, e) =>
            {
                var threadProvider = ThreadManagerFactory.Get();
                threadProvider?.PerformOnMainThread(() => activityIndicator.IsVisible = activityIndicator.IsRunning = false);
            };

            Content = content;

            // These set the card's own layout options and do not affect its children.
            HorizontalOptions = LayoutOptions.Center;
            VerticalOptions = LayoutOptions.Start;
        }

        void WorkBorder()
        {
            // Only the first CornersTransformation in the list is updated.
            var cornerTransformation = groupPicture.Transformations.FirstOrDefault(x => x is CornersTransformation) as CornersTransformation;

            if (cornerTransformation == null)
            {
                // If the list no longer holds a corner transformation, a new radius has no effect
                // on the image.
                return;
            }

            cornerTransformation.CornersTransformType = CornerTransformType.AllRounded;
            cornerTransformation.TopLeftCornerSize = CornerRadius;
            cornerTransformation.TopRightCornerSize = CornerRadius;
            cornerTransformation.BottomLeftCornerSize = CornerRadius;
            cornerTransformation.BottomRightCornerSize = CornerRadius;

            // Removing and re-adding the same transformation moves it to the end of the list.
            groupPicture.Transformations.Remove(cornerTransformation);
            groupPicture.Transformations.Add(cornerTransformation);
        }
    }
}
