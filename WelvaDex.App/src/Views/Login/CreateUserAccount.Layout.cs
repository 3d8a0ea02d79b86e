/*
 * Builds the account-creation page's view tree in code: a gradient background, a scrolling column
 * with logo, intro text and a translucent form frame, and a keyboard mask in an auto-height bottom
 * row. Entries bind two-way to view-model properties, and IsPasswordFocused switches the layout:
 * the name sections hide and the password-complexity checklist appears while it is true. Styling
 * and text come from Application.Current.Resources keys and TranslateExtension lookups, so those
 * resources must exist before InitializeComponent runs.
 */
using System;

using WelvaDex.App.ViewModels;
using WelvaDex.App.ViewModels.Login;
using WelvaDex.Core.Utils;
using WelvaDex.Core.Translate;
using WelvaDex.Core.UI.Controls;
using WelvaDex.Core.UI.Controls.Fonts;
using WelvaDex.Data.Models;

using Microsoft.AppCenter.Analytics;

using Xamarin.Forms;

namespace WelvaDex.App.Views.Login
{
    public partial class CreateUserAccount : ViewModelBasePage<CreateUserAccountViewModel>
    {
        /// <summary>
        /// Font family names shared by every label and entry built below.
        /// </summary>
        private const string RegularFont = "MavenPro-Regular";
        private const string BoldFont = "MavenPro-Bold";

        /// <summary>
        /// FulfilledColor is the text color a checklist icon and label switch to once their
        /// password rule is met.
        /// </summary>
        private static readonly Color AccentColor = Color.FromHex("#45788F");
        private static readonly Color LightTextColor = Color.FromHex("#F5F6F7");
        private static readonly Color FulfilledColor = Color.FromHex("#228B22");

        /// <summary>
        /// Assigned by InitializeComponent; they stay null until it has run.
        /// </summary>
        private EntryNoBorder firstnameField;
        private EntryNoBorder lastnameField;
        private EntryNoBorder passwordField;

        #region Layout
        /// <summary>
        /// The background is added first and spans both rows so everything added later draws above
        /// it. The ScrollView sits in the default row 0, which takes the remaining height after row
        /// 1 sizes itself to the keyboard mask. The iOS safe area is turned off so the page is not
        /// inset.
        /// </summary>
        private void InitializeComponent()
        {
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, false);

            var rootGrid = new Grid();
            rootGrid.RowDefinitions.Add(new RowDefinition());
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var background = new GradientFrame
            {
                StartColor = Resource<Color>("welvaDexGradientStart"),
                EndColor = Resource<Color>("welvaDexGradientEnd")
            };
            background.SetValue(GradientFrame.OrientationProperty, OrientationValues.Vertical);
            Grid.SetRowSpan(background, 2);
            rootGrid.Children.Add(background);

            var content = new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand };
            content.Children.Add(new EmbeddedAsset
            {
                AssetID = "WelvaDex.Core.UI.Assets.Imgs.LogoEUWhite",
                Aspect = Aspect.AspectFit,
                HeightRequest = 80,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            });
            content.Children.Add(new Label
            {
                Text = Translate(Area.login, "CREATE_FIRST_LINE"),
                FontFamily = RegularFont,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10),
                TextColor = Color.FromHex("#F8F9FA")
            });

            var form = new StackLayout();

            firstnameField = CreateEntry("FirstName", Translate(Area.login, "CREATE_FIRSTNAME_PLACEHOLDER"), false);
            form.Children.Add(CreateNameSection(Translate(Area.login, "CREATE_FIRSTNAME_PLACEHOLDER"), firstnameField));

            lastnameField = CreateEntry("LastName", Translate(Area.login, "CREATE_LASTNAME_PLACEHOLDER"), false);
            form.Children.Add(CreateNameSection(Translate(Area.login, "CREATE_LASTNAME_PLACEHOLDER"), lastnameField));

            form.Children.Add(CreateComplexitySection());

            var passwordSection = new StackLayout();
            passwordSection.Children.Add(CreateCaption(Translate(Area.login, "LOGIN_PASSWD_PLACEHOLDER")));
            passwordField = CreateEntry("Password", Translate(Area.login, "LOGIN_PASSWD_PLACEHOLDER"), true);
            passwordSection.Children.Add(CreateFieldFrame(passwordField));
            form.Children.Add(passwordSection);

            form.Children.Add(CreateButtons());

            content.Children.Add(new Frame
            {
                BackgroundColor = Color.FromHex("#30F5F6F7"),
                HasShadow = false,
                Margin = new Thickness(10, 0),
                Content = form
            });

            rootGrid.Children.Add(new ScrollView { Content = content });

            var keyboardMask = new KeyboardMask();
            Grid.SetRow(keyboardMask, 1);
            rootGrid.Children.Add(keyboardMask);

            Content = rootGrid;
        }

        /// <summary>
        /// The section and its frame each get their own new inverted binding, so both hide while
        /// the password entry is focused and show otherwise.
        /// </summary>
        private StackLayout CreateNameSection(string caption, EntryNoBorder field)
        {
            var section = new StackLayout();
            section.SetBinding(VisualElement.IsVisibleProperty, CreateInvertedPasswordFocusBinding());
            section.Children.Add(CreateCaption(caption));

            var frame = CreateFieldFrame(field);
            frame.SetBinding(VisualElement.IsVisibleProperty, CreateInvertedPasswordFocusBinding());
            section.Children.Add(frame);

            return section;
        }

        private StackLayout CreateComplexitySection()
        {
            var section = new StackLayout();
            // Bound without the inverter, so this checklist is visible exactly when the name
            // sections are hidden.
            section.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPasswordFocused", BindingMode.TwoWay));
            section.Children.Add(CreateCaption(Translate(Area.login, "ACC_PWD_COMPLEX_TITLE")));

            var row = new StackLayout { Orientation = StackOrientation.Horizontal };
            // A 1-unit-wide accent-colored stack with 1 unit of padding, drawn as a thin vertical
            // rule to the left of the checklist.
            row.Children.Add(new StackLayout
            {
                BackgroundColor = AccentColor,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(1),
                Margin = new Thickness(5, 0),
                WidthRequest = 1
            });

            // Column 0 sizes to the icons and column 1 takes the rest for labels. The five auto
            // rows match rows 0 to 4 used by the AddComplexityCheck calls below; adding a rule
            // needs another row here.
            var checks = new Grid();
            checks.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            checks.ColumnDefinitions.Add(new ColumnDefinition());
            for (int i = 0; i < 5; i++)
            {
                checks.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            AddComplexityCheck(checks, 0, "IsPasswordLengthOK", "ACC_PWD_COMPLEX_LENGTH");
            AddComplexityCheck(checks, 1, "IsPasswordContainsNumbers", "ACC_PWD_COMPLEX_NUMBERS");
            AddComplexityCheck(checks, 2, "IsPasswordContainsLowercase", "ACC_PWD_COMPLEX_LOWER");
            AddComplexityCheck(checks, 3, "IsPasswordContainsUppercase", "ACC_PWD_COMPLEX_UPPER");
            AddComplexityCheck(checks, 4, "IsPasswordContainsNonAlpha", "ACC_PWD_COMPLEX_NONALPHA");

            row.Children.Add(checks);
            section.Children.Add(row);

            return section;
        }

        /// <summary>
        /// Places an icon in column 0 and a translated label in column 1 of the given row. Both
        /// start in muted or secondary colors and turn FulfilledColor through their trigger when
        /// the view-model property named by bindingPath matches.
        /// </summary>
        private static void AddComplexityCheck(Grid grid, int row, string bindingPath, string key)
        {
            var icon = new IcoFontIcon
            {
                FontSize = 16,
                Margin = new Thickness(0),
                TextColor = Resource<Color>("muted")
            };
            icon.SetValue(IcoFontIcon.IconProperty, IcoFont.CheckCircled);
            icon.Triggers.Add(CreateFulfilledTrigger(typeof(IcoFontIcon), bindingPath));
            Grid.SetRow(icon, row);
            grid.Children.Add(icon);

            var label = new Label
            {
                Text = Translate(Area.login, key),
                FontFamily = RegularFont,
                FontSize = 13,
                TextColor = Resource<Color>("secondary")
            };
            label.Triggers.Add(CreateFulfilledTrigger(typeof(Label), bindingPath));
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 1);
            grid.Children.Add(label);
        }

        /// <summary>
        /// A new trigger is built on each call so every element owns its own instance. When the
        /// bound value stops matching, the trigger's setter is undone and the element's original
        /// color returns.
        /// </summary>
        private static DataTrigger CreateFulfilledTrigger(Type targetType, string bindingPath)
        {
            return new DataTrigger(targetType)
            {
                Binding = new Binding(bindingPath, BindingMode.TwoWay),
                Value = "true",
                Setters =
                {
                    new Setter { Property = Label.TextColorProperty, Value = FulfilledColor }
                }
            };
        }

        /// <summary>
        /// The grid has no column definitions, so setting columns 0 and 1 on the two children lays
        /// them out side by side. Both commands resolve against the binding context the grid
        /// inherits from the page.
        /// </summary>
        private static Grid CreateButtons()
        {
            var buttons = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 5, 0, 0)
            };

            var cancel = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Padding = new Thickness(0, 4),
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetColumn(cancel, 0);
            // Cancel is a plain stack layout, so the tap reaches CancelCommand through a gesture
            // recognizer rather than a button.
            var cancelTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            cancelTap.SetBinding(TapGestureRecognizer.CommandProperty, "CancelCommand");
            cancel.GestureRecognizers.Add(cancelTap);

            var cancelIcon = new IcoFontIcon
            {
                TextColor = Color.White,
                Margin = new Thickness(0, 0, 5, 0)
            };
            cancelIcon.SetValue(IcoFontIcon.IconProperty, IcoFont.ArrowLeft);
            cancel.Children.Add(cancelIcon);
            cancel.Children.Add(new Label
            {
                Text = Translate("CANCEL"),
                FontFamily = RegularFont,
                FontSize = 13,
                TextColor = LightTextColor,
                VerticalOptions = LayoutOptions.Center
            });
            buttons.Children.Add(cancel);

            var next = new GradientFrame
            {
                StartColor = AccentColor,
                EndColor = Color.FromHex("#396478"),
                Padding = new Thickness(3),
                CornerRadius = Resource<int>("gradientFrameRadius"),
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            // The next control uses its own tap-command property, bound to NextCommand, instead of
            // a gesture recognizer.
            next.SetBinding(TappeableNControlView.TapCommandProperty, "NextCommand");
            next.SetValue(GradientFrame.OrientationProperty, OrientationValues.Horizontal);
            Grid.SetColumn(next, 1);

            var nextContent = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Margin = new Thickness(20, 10)
            };
            nextContent.Children.Add(new Label
            {
                Text = Translate("NEXT"),
                FontFamily = BoldFont,
                FontSize = 13,
                TextColor = LightTextColor,
                VerticalOptions = LayoutOptions.Center
            });
            next.Content = nextContent;
            buttons.Children.Add(next);

            return buttons;
        }

        /// <summary>
        /// Shared caption style used above every field and the checklist.
        /// </summary>
        private static Label CreateCaption(string text)
        {
            return new Label
            {
                FontFamily = RegularFont,
                TextColor = Color.White,
                Text = text,
                FontSize = 15
            };
        }

        /// <summary>
        /// The frame's 3-unit padding leaves an accent-colored band around the borderless entry,
        /// which serves as its visible border.
        /// </summary>
        private static Frame CreateFieldFrame(View field)
        {
            return new Frame
            {
                HasShadow = false,
                BackgroundColor = AccentColor,
                Padding = new Thickness(3),
                CornerRadius = Resource<float>("frameRadius"),
                Content = field
            };
        }

        /// <summary>
        /// The two-way binding pushes typed text into the view-model property named by bindingPath,
        /// for example "Password", and shows any value the view model sets.
        /// </summary>
        private static EntryNoBorder CreateEntry(string bindingPath, string placeholder, bool isPassword)
        {
            var entry = new EntryNoBorder
            {
                Margin = new Thickness(5, 3),
                TextColor = Color.White,
                FontFamily = RegularFont,
                FontSize = 15,
                IsPassword = isPassword,
                Placeholder = placeholder
            };
            entry.SetBinding(Entry.TextProperty, new Binding(bindingPath, BindingMode.TwoWay));
            return entry;
        }

        /// <summary>
        /// The converter comes from resources under invertedBoolConverter and turns true into
        /// false, which gives the hide-while-password-focused behavior.
        /// </summary>
        private static Binding CreateInvertedPasswordFocusBinding()
        {
            return new Binding("IsPasswordFocused", BindingMode.TwoWay, Resource<IValueConverter>("invertedBoolConverter"));
        }

        /// <summary>
        /// The cast throws if the key is missing (null into a value type) or if it holds another
        /// type; for example, frameRadius must be a float and gradientFrameRadius an int. Those two
        /// are OnPlatform resources, which convert to the value for the running platform.
        /// </summary>
        private static T Resource<T>(string key)
        {
            var value = Application.Current.Resources[key];
            return value is OnPlatform<T> onPlatform ? (T)onPlatform : (T)value;
        }

        /// <summary>
        /// Omits Area, so the lookup uses whatever default area TranslateExtension has.
        /// </summary>
        private static string Translate(string key)
        {
            return Translate(new TranslateExtension { Key = key });
        }

        private static string Translate(Area area, string key)
        {
            return Translate(new TranslateExtension { Area = area, Key = key });
        }

        /// <summary>
        /// Calls ProvideValue directly with no service provider, outside of XAML, and casts the
        /// returned value to string.
        /// </summary>
        private static string Translate(TranslateExtension extension)
        {
            return (string)extension.ProvideValue(null);
        }
        #endregion
    }
}
