/*
 * Wraps a borderless text entry in two nested stack layouts so it shows a coloured frame and a
 * padded inner background. The outer element's own bindable properties are the public surface;
 * each setter stores its value and then copies it onto the inner entry or the layout it affects,
 * once that child exists. Typed text flows back the other way: the inner entry's TextChanged
 * writes into Text, so two-way bindings see what the user types. Completed and Focus pass the
 * entry's event and focus through to callers.
 */
using WelvaDex.Core.UI.Theme;
using Xamarin.Forms;

namespace WelvaDex.Core.UI.Controls
{
    /// <summary>
    /// Class to represent our Entry with our own style
    /// </summary>
    public class TalsaVexEntry : StackLayout
    {
        #region Properties

        /// <summary>
        /// Bindable property FontFamily
        /// </summary>
        public static BindableProperty FontFamilyProperty = BindableProperty.Create(nameof(FontFamily),
           typeof(string),
           typeof(TalsaVexEntry),
           @"MavenPro-Regular",
           BindingMode.TwoWay,
           null,
           (bindable, oldValue, newValue) =>
           {
               // Sending bound values through the setter makes binding changes forward to the
               // inner entry as well; the setter then writes back the value already stored, so no
               // further callback follows.
               var control = bindable as TalsaVexEntry;
               control.FontFamily = (string)newValue;
           });

        /// <summary>
        /// Gets or set font family
        /// </summary>
        public string FontFamily
        {
            get { return (string)GetValue(FontFamilyProperty); }
            set
            {
                SetValue(FontFamilyProperty, value);

                // innerEntry is only assigned in the constructor, so a value set before then is
                // stored but not forwarded.
                if (innerEntry != null)
                {
                    innerEntry.FontFamily = this.FontFamily;
                }
            }
        }

        /// <summary>
        /// Bindable property FontSize
        /// </summary>
        public static BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSizeProperty),
           typeof(double),
           typeof(TalsaVexEntry),
           16d,
           BindingMode.TwoWay,
           null,
           (bindable, oldValue, newValue) =>
           {
               var control = bindable as TalsaVexEntry;
               control.FontSize = (double)newValue;
           });

        /// <summary>
        /// Gets or sets font size
        /// </summary>
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set
            {
                SetValue(FontSizeProperty, value);

                if (innerEntry != null)
                {
                    innerEntry.FontSize = this.FontSize;
                }
            }
        }

        /// <summary>
        /// Bindable property keyboard
        /// </summary>
        public static BindableProperty KeyboardProperty = BindableProperty.Create(nameof(Keyboard),
           typeof(Keyboard),
           typeof(TalsaVexEntry),
           Keyboard.Text,
           BindingMode.TwoWay,
           null,
           (bindable, oldValue, newValue) =>
           {
               var control = bindable as TalsaVexEntry;
               control.Keyboard = (Keyboard)newValue;
           });

        /// <summary>
        /// Gets or sets keyboard
        /// </summary>
        public Keyboard Keyboard
        {
            get { return (Keyboard)GetValue(KeyboardProperty); }
            set
            {
                SetValue(KeyboardProperty, value);

                if (innerEntry != null)
                {
                    innerEntry.Keyboard = this.Keyboard;
                }
            }
        }

        /// <summary>
        /// Bindable property IsPassword
        /// </summary>
        public static BindableProperty IsPasswordProperty = BindableProperty.Create(nameof(IsPassword),
           typeof(bool),
           typeof(TalsaVexEntry),
           false,
           BindingMode.TwoWay,
           null,
           (bindable, oldValue, newValue) =>
           {
               var control = bindable as TalsaVexEntry;
               control.IsPassword = (bool)newValue;
           });

        /// <summary>
        /// Gets or sets is password
        /// </summary>
        public bool IsPassword
        {
            get { return (bool)GetValue(IsPasswordProperty); }
            set
            {
                SetValue(IsPasswordProperty, value);

                if (innerEntry != null)
                {
                    innerEntry.IsPassword = this.IsPassword;
                }
            }
        }

        /// <summary>
        /// Bindable property text
        /// </summary>
        public static BindableProperty TextProperty = BindableProperty.Create(nameof(Text),
           typeof(string),
           typeof(TalsaVexEntry),
           string.Empty,
           BindingMode.TwoWay,
           null,
           (bindable, oldValue, newValue) =>
           {
               var control = bindable as TalsaVexEntry;
               control.Text = (string)newValue;
           });

        /// <summary>
        /// Gets or sets text
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set
            {
                SetValue(TextProperty, value);

                // When the set comes from the entry's own TextChanged handler, the text is already
                // the entry's current value, so assigning it back raises no new TextChanged and
                // the two stay in step without looping.
                if (innerEntry != null)
                {
                    innerEntry.Text = this.Text;
                }
            }
        }

        /// <summary>
        /// Bindable property Placeholder
        /// </summary>
        public static BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder),
           typeof(string),
           typeof(TalsaVexEntry),
           string.Empty,
           BindingMode.TwoWay,
           null,
           (bindable, oldValue, newValue) =>
           {
               var control = bindable as TalsaVexEntry;
               control.Placeholder = (string)newValue;
           });

        /// <summary>
        /// Gets or sets Placeholder
        /// </summary>
        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set
            {
                SetValue(PlaceholderProperty, value);

                if (innerEntry != null)
                {
                    innerEntry.Placeholder = this.Placeholder;
                }
            }
        }

        /// <summary>
        /// Bindable property Placeholder color
        /// </summary>
        public static BindableProperty PlaceholderColorProperty = BindableProperty.Create(nameof(PlaceholderColor),
           typeof(Color),
           typeof(TalsaVexEntry),
           Colors.PlaceholderColor,
           BindingMode.TwoWay,
           null,
           (bindable, oldValue, newValue) =>
           {
               var control = bindable as TalsaVexEntry;
               control.PlaceholderColor = (Color)newValue;
           });

        /// <summary>
        /// Gets or sets Placeholder color
        /// </summary>
        public Color PlaceholderColor
        {
            get { return (Color)GetValue(PlaceholderColorProperty); }
            set
            {
                SetValue(PlaceholderColorProperty, value);

                if (innerEntry != null)
                {
                    innerEntry.PlaceholderColor = this.PlaceholderColor;
                }
            }
        }

        /// <summary>
        /// Bindable property border color
        /// </summary>
        public static BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor),
           typeof(Color),
           typeof(TalsaVexEntry),
           Colors.EntryBorderColor,
           BindingMode.TwoWay,
           null,
           (bindable, oldValue, newValue) =>
           {
               var control = bindable as TalsaVexEntry;
               control.BorderColor = (Color)newValue;
           });

        /// <summary>
        /// Gets or sets border color
        /// </summary>
        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set
            {
                SetValue(BorderColorProperty, value);

                // borderStackLayout shows its background only in its 1-unit padding around
                // innerStackLayout, so this colour becomes the visible frame.
                if (borderStackLayout != null)
                {
                    borderStackLayout.BackgroundColor = this.BorderColor;
                }
            }
        }

        /// <summary>
        /// Gets or sets background color
        /// </summary>
        public new Color BackgroundColor
        {
            // Declared with new, this setter runs only when called through a TalsaVexEntry
            // reference; a set through a VisualElement reference stores the value but skips the
            // copy to innerStackLayout.
            get { return (Color)GetValue(BackgroundColorProperty); }
            set
            {
                SetValue(BackgroundColorProperty, value);

                if (innerStackLayout != null)
                {
                    innerStackLayout.BackgroundColor = this.BackgroundColor;
                }
            }
        }

        /// <summary>
        /// Gets or sets height request
        /// </summary>
        public new double HeightRequest
        {
            // Like BackgroundColor, this hides the inherited member: the height is stored on this
            // layout and also copied to the inner entry, and a set through a VisualElement
            // reference skips that copy.
            get { return (double)GetValue(HeightRequestProperty); }
            set
            {
                SetValue(HeightRequestProperty, value);

                if (innerEntry != null)
                {
                    innerEntry.HeightRequest = this.HeightRequest;
                }
            }
        }

        #endregion Properties

        /// <summary>
        /// Middle layout; its background colour, seen through its padding, draws the border.
        /// </summary>
        private StackLayout borderStackLayout;

        /// <summary>
        /// Innermost layout that holds the entry and gives it padding and a fill colour.
        /// </summary>
        private StackLayout innerStackLayout;

        /// <summary>
        /// The control that takes input; text, font, keyboard, password and placeholder settings
        /// are copied onto it.
        /// </summary>
        private EntryNoBorder innerEntry;

        /// <summary>
        /// Constructor
        /// </summary>
        public TalsaVexEntry()
        {
            // The 1-unit outer padding leaves a strip of this layout's own background around the
            // border.
            this.Padding = new Thickness(1);

            // These start values equal the FontFamily and FontSize defaults; Keyboard, IsPassword,
            // Placeholder and PlaceholderColor reach the entry only once their setters run.
            this.innerEntry = new EntryNoBorder()
            {
                FontFamily = @"MavenPro-Regular",
                FontSize = 16,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 40,
            };

            // Copies typed text into Text so bindings on this control see user input.
            this.innerEntry.TextChanged += delegate (object sender, TextChangedEventArgs e)
            {
                this.Text = e.NewTextValue;
            };

            this.innerEntry.Completed += delegate (object sender, System.EventArgs e)
            {
                // The inner entry is passed on as sender; with no subscribers the null-conditional
                // call does nothing.
                this.Completed?.Invoke(sender, e);
            };

            // The inner fill starts white, regardless of the BackgroundColor value, until that
            // setter runs.
            this.innerStackLayout = new StackLayout()
            {
                Padding = new Thickness(10, 2),
                BackgroundColor = Color.White,
            };

            this.innerStackLayout.Children.Add(this.innerEntry);

            // BorderColor is read here, so the frame starts with the default or any value set
            // before this point.
            this.borderStackLayout = new StackLayout()
            {
                Padding = new Thickness(1),
                BackgroundColor = this.BorderColor,
            };

            this.borderStackLayout.Children.Add(this.innerStackLayout);

            // Nesting order from outside in: this layout, border layout, inner layout, entry.
            this.Children.Add(this.borderStackLayout);
        }

        /// <summary>
        /// Completed event
        /// </summary>
        public System.EventHandler<System.EventArgs> Completed;

        /// <summary>
        /// Method to focus entry
        /// </summary>
        public void Focus()
        {
            // Focus goes to the inner entry, since that is the control that takes keyboard input.
            this.innerEntry?.Focus();
        }
    }
}
