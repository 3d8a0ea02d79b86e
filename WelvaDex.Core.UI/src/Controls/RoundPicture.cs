/*
 * Draws a circular avatar with a ring and optional round badges. A Grid stacks a white disc, a
 * loading spinner, an FFImageLoading CachedImage clipped by a CircleTransformation, and an
 * NControlView that paints badges along the bottom-right. Source changes reach the image through
 * OnPropertyChanged, and RingSize or RingColor changes go through WorkBorder, which updates the
 * circle transformation and reassigns the list. BadgeCollection raises ItemInvalidated on each
 * change and whenever a badge raises InvalidateControl; the control answers by copying its
 * BindingContext onto every badge and redrawing the badge layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelvaDex.Core.UI.Extensions;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using FFImageLoading.Work;
using NControl.Abstractions;
using NGraphics;
using Xamarin.Forms;
using CanvasEx = NGraphics.CanvasEx;
using Color = Xamarin.Forms.Color;
using Size = NGraphics.Size;
using Point = NGraphics.Point;
using Rect = NGraphics.Rect;
using Font = NGraphics.Font;
using TextAlignment = NGraphics.TextAlignment;

namespace WelvaDex.Core.UI.Controls
{
    public class RoundPicture : NControlView
    {
        /// <summary>
        /// validateValue rejects null, so Badges always holds a collection; the callback moves the
        /// ItemInvalidated subscription from the old collection to the new one so only the current
        /// collection triggers redraws.
        /// </summary>
        public static BindableProperty BadgesProperty = BindableProperty.Create(
            propertyName: "Badges",
            returnType: typeof(BadgeCollection),
            declaringType: typeof(RoundPicture),
            defaultValue: default(BadgeCollection),
            defaultBindingMode: BindingMode.OneWay,
            validateValue: (BindableObject bindable, object value) => value != null,
            propertyChanged: (BindableObject bindable, object oldValue, object newValue) =>
            {
                if (oldValue != null)
                    (oldValue as BadgeCollection).ItemInvalidated -= ((RoundPicture)bindable).BadgeCollectionChanged;
                if (newValue != null)
                    (newValue as BadgeCollection).ItemInvalidated += ((RoundPicture)bindable).BadgeCollectionChanged;
            },
            defaultValueCreator: (bindable) =>
            {
                // Each control gets its own default collection, already subscribed, so badges
                // added before any assignment still trigger redraws.
                var collection = new BadgeCollection();
                collection.ItemInvalidated += ((RoundPicture)bindable).BadgeCollectionChanged;
                return collection;
            });
        public static BindableProperty SourceProperty = BindableProperty.Create(
            propertyName: "Source",
            returnType: typeof(ImageSource),
            declaringType: typeof(RoundPicture),
            defaultValue: default(ImageSource),
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var control = (RoundPicture)bindable;
                control.Source = (ImageSource)newValue;
            });
        /// <summary>
        /// The callback routes the value through the RingSize setter, so a bound change also
        /// reaches WorkBorder; the setter's SetValue repeats the value already stored.
        /// </summary>
        public static BindableProperty RingSizeProperty = BindableProperty.Create(
            propertyName: "RingSize",
            returnType: typeof(int),
            declaringType: typeof(RoundPicture),
            defaultValue: 0,
            defaultBindingMode: BindingMode.TwoWay,
            validateValue: null,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var control = (RoundPicture)bindable;
                control.RingSize = (int)newValue;
            });
        public static BindableProperty RingColorProperty = BindableProperty.Create(
            propertyName: "RingColor",
            returnType: typeof(Color),
            declaringType: typeof(RoundPicture),
            defaultValue: Color.White,
            defaultBindingMode: BindingMode.TwoWay,
            validateValue: null,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var control = (RoundPicture)bindable;
                control.RingColor = (Color)newValue;
            });
        public BadgeCollection Badges
        {
            get { return (BadgeCollection)GetValue(BadgesProperty); }
            set { SetValue(BadgesProperty, value); }
        }

        [TypeConverter(typeof(FFImageLoading.Forms.ImageSourceConverter))]
        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
        public int RingSize
        {
            get { return (int)GetValue(RingSizeProperty); }
            set
            {
                SetValue(RingSizeProperty, value);
                WorkBorder();
            }
        }
        public Color RingColor
        {
            get { return (Color)GetValue(RingColorProperty); }
            set
            {
                SetValue(RingColorProperty, value);
                WorkBorder();
            }
        }

        /// <summary>
        /// The white disc layer drawn under the avatar.
        /// </summary>
        protected readonly NControlView back;
        protected readonly ActivityIndicator activityIndicator;
        /// <summary>
        /// The top layer that paints the badges; BadgeCollectionChanged invalidates it to repaint.
        /// </summary>
        protected readonly NControlView badges;
        private readonly CachedImage avatarImage;

        public RoundPicture()
        {
            var container = new Grid()
            {
                Padding = 0,
                ColumnSpacing = 0,
                RowSpacing = 0
            };

            back = new NControlView()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                DrawingFunction = (canvas, rect) =>
                {
                    // Shrinks the disc by 2 on each side, matching the avatar image's margin of 2,
                    // so the white fill sits behind the clipped picture.
                    rect.Inflate(new Size(-2));
                    canvas.DrawEllipse(rect, null, new SolidBrush(Colors.White));
                }
            };
            badges = new NControlView()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                DrawingFunction = (canvas, rect) => { DrawBadges(Badges, canvas, rect); }
            };
            activityIndicator = new ActivityIndicator()
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(3),
                Color = Color.FromHex("#00c6ff"),
                IsVisible = true
            };
            avatarImage = new CachedImage()
            {
                Margin = new Thickness(2),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFit,
                DownsampleToViewSize = false,
                Transformations = new List<ITransformation>()
                {
                    new CircleTransformation()
                    {
                        // Read during construction, before any binding applies, so the ring starts
                        // at 0 and white; later values arrive through WorkBorder.
                        BorderSize = RingSize,
                        BorderHexColor = RingColor.ToHexColor()
                    }
                }
            };
            // Later Grid children draw on top: the image covers the spinner once loaded, and
            // badges paint over the image.
            container.Children.Add(back);
            container.Children.Add(activityIndicator);
            container.Children.Add(avatarImage);
            container.Children.Add(badges);
            // The spinner is shown again whenever the image's binding context changes and is
            // hidden only when Success fires; both changes are posted to the main thread so they
            // run on the UI thread whichever thread raised the event.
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

            Content = container;
            HorizontalOptions = LayoutOptions.Center;
            VerticalOptions = LayoutOptions.Start;
        }

        void DrawBadges(BadgeCollection collection, ICanvas canvas, Rect rect)
        {
            // Returns early when there are no badges, leaving the badge layer empty.
            if (Badges == null || Badges.Count == 0)
                return;

            var height = rect.Height;
            var width = rect.Width;
            // Badges are squares of height/2.5 placed right to left along the bottom edge: for a
            // 100x100 rect, size is 40, the first drawn badge sits at (60,60) and the second at
            // (20,60).
            var size = height / 2.5;
            int indexBadge = 0;
            for (int i = 0;i<collection.Count;i++)
            {
                var badge = collection[i];
                // Badges of kind none or not visible are skipped without taking a slot, so the
                // next visible badge moves into their place.
                if (badge.Kind == Badge.BadgeKind.none || badge.IsVisible==false)
                    continue;
                // Incremented before use, so the first visible badge ends flush with the right
                // edge.
                indexBadge++;
                var x = width - (size * indexBadge);
                var y = height - size;
                var rectBadge = new Rect(
                    new Point(x, y),
                    new Size(size));
                // The background ellipse fills the whole badge square; the icon or inner circle is
                // drawn over it.
                canvas.DrawEllipse(rectBadge, null, new SolidBrush(badge.BackgroundBadgeColor.ToNGGraphicsColor()));
                if (badge.Kind == Badge.BadgeKind.icon)
                {
                    // The icon value is treated as a Unicode code point and rendered as a glyph of
                    // the icofont font at the badge's IconSize.
                    Font font = new Font("icofont", badge.IconSize);
                    var metric = canvas.MeasureText(char.ConvertFromUtf32((int)badge.Icon), font);
                    // Subtracts half the measured text width from the badge's horizontal center,
                    // and adds half the text height to its vertical center, to place the glyph in
                    // the middle of the circle.
                    var point = new Point(
                        x + (size / 2) - metric.Size.Center.X, y + (size / 2) + (metric.Size.Height / 2));
                    CanvasEx.DrawText(canvas, char.ConvertFromUtf32((int)badge.Icon), new Rect(point.X, point.Y, size, size), font,
                        TextAlignment.Center, badge.IconColor.ToNGGraphicsColor());
                }
                else
                {
                    // Shrinks the square by BorderWidth so the inner BadgeColor circle leaves a
                    // ring of BackgroundBadgeColor around it.
                    rectBadge.Inflate(new NGraphics.Size((double)badge.BorderWidth * (-1)));
                    canvas.DrawEllipse(rectBadge, null, new SolidBrush(badge.BadgeColor.ToNGGraphicsColor()));
                }
            }
        }


        protected override void OnBindingContextChanged()
        {
            // Badges get the control's new BindingContext before the base handler runs.
            UpdateBindingContext();
            base.OnBindingContextChanged();
        }
        /// <summary>
        /// Copies the control's BindingContext onto every badge so bindings declared on badges
        /// resolve against the same object as the control.
        /// </summary>
        void UpdateBindingContext()
        {
            var bindableObject = BindingContext;
            var collection = Badges;
            if (collection != null)
            {
                for (int i = 0; i < collection.Count; i++)
                {
                    collection[i].BindingContext = bindableObject;
                }
            }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == "Source")
            {
                // Resets the image's Source before assigning the control's Source, then reapplies
                // the ring settings to the transformation.
                avatarImage.ClearValue(CachedImage.SourceProperty);
                avatarImage.Source = Source;
                WorkBorder();
            }
        }
        /// <summary>
        /// Runs on any collection change or badge invalidation: newly added badges receive the
        /// binding context and the badge layer is redrawn.
        /// </summary>
        void BadgeCollectionChanged(object sender, EventArgs e)
        {
            UpdateBindingContext();
            badges.Invalidate();
        }
        /// <summary>
        /// Assigning a new transformation list makes the image register a change, so the image
        /// is processed again with the new ring settings.
        /// </summary>
        void WorkBorder()
        {
            var circle =
                avatarImage.Transformations.FirstOrDefault(x => x is CircleTransformation) as CircleTransformation;
            // If the list holds no CircleTransformation, the ring settings are not applied.
            if (circle == null)
            {
                return;
            }
            circle.BorderSize = RingSize;
            circle.BorderHexColor = RingColor.ToHexColor();
            // Removing and re-adding puts the circle last in the list after its border values are
            // updated.
            avatarImage.Transformations.Remove(circle);
            avatarImage.Transformations.Add(circle);
            avatarImage.Transformations = new List<ITransformation>(avatarImage.Transformations);
        }
    }

    /// <summary>
    /// IList of badges that raises ItemInvalidated once for each mutation and forwards each
    /// contained badge's InvalidateControl event as ItemInvalidated with the collection as sender.
    /// Adding the same badge twice subscribes it twice, so one InvalidateControl then raises
    /// ItemInvalidated twice.
    /// </summary>
    public class BadgeCollection : IList<Badge>
    {
        public event EventHandler ItemInvalidated;
        readonly List<Badge> internalList = new List<Badge>();

        public Badge this[int index]
        {
            get => internalList[index];
            set
            {
                // Unsubscribes the replaced badge only when the index is in range and a badge is
                // stored there; an out-of-range index then throws on the assignment below.
                if (index < internalList.Count && index >= 0 && internalList[index] != null)
                    internalList[index].InvalidateControl -= OnItemInvalidated;

                // value must not be null: it is stored first and then subscribed to.
                internalList[index] = value;
                value.InvalidateControl += OnItemInvalidated;
                this.OnItemInvalidated(this, EventArgs.Empty);
            }
        }

        public int Count => internalList.Count;
        public bool IsReadOnly => false;
        void OnItemInvalidated(object sender, EventArgs e)
        {
            ItemInvalidated?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// item must not be null, since it is subscribed to right after being stored.
        /// </summary>
        public void Add(Badge item)
        {
            internalList.Add(item);
            item.InvalidateControl += OnItemInvalidated;
            this.OnItemInvalidated(this, EventArgs.Empty);
        }
        public void Clear()
        {
            // Every badge is unsubscribed before the list is emptied; ItemInvalidated is raised
            // even when the collection was already empty.
            foreach (var item in internalList)
            {
                item.InvalidateControl -= OnItemInvalidated;
            }
            internalList.Clear();
            this.OnItemInvalidated(this, EventArgs.Empty);
        }
        public bool Contains(Badge item)
        {
            return internalList.Contains(item);
        }
        public void CopyTo(Badge[] array, int arrayIndex)
        {
            internalList.CopyTo(array, arrayIndex);
        }
        public int IndexOf(Badge item)
        {
            return internalList.IndexOf(item);
        }
        public void Insert(int index, Badge item)
        {
            internalList.Insert(index, item);
            // Unlike Add, Insert accepts a null item, storing it without a subscription.
            if (item != null)
                item.InvalidateControl += OnItemInvalidated;
            this.OnItemInvalidated(this, EventArgs.Empty);
        }
        public bool Remove(Badge item)
        {
            // Unsubscribes before removal, even if the item is not in the list; ItemInvalidated is
            // raised only when something was actually removed. With duplicates, only the first
            // occurrence and one subscription go.
            item.InvalidateControl -= OnItemInvalidated;
            var result = internalList.Remove(item);
            if (result)
            {
                this.OnItemInvalidated(this, EventArgs.Empty);
            }
            return result;
        }
        public void RemoveAt(int index)
        {
            // Reading the item first makes an invalid index throw before the list or any
            // subscription changes.
            var item = internalList[index];
            internalList.RemoveAt(index);
            item.InvalidateControl -= OnItemInvalidated;
            this.OnItemInvalidated(this, EventArgs.Empty);
        }
        public IEnumerator<Badge> GetEnumerator()
        {
            return internalList.GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return internalList.GetEnumerator();
        }

        public override string ToString()
        {
            // Appends the count to the default type name, for example giving the full
            // BadgeCollection type name followed by ", Count: 2".
            return base.ToString() + ", Count: " + Count.ToString();
        }
    }
}
