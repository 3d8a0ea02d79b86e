/*
 * Builds the timeline page's whole view tree in code, with no XAML, and wires every control to the
 * TimelineViewModel members by binding path. InitializeComponent stacks a four-row grid: a header,
 * the timeline list, the message composer and a keyboard mask. It adds the header, then the list,
 * loading overlay, join band and background lock, which all share row 1, so the one added later
 * draws on top. The overlays take turns through their bindings: IsInitializing, ShowJoinBand,
 * IsMember, LockedOnBackground. Static helpers at the end look up app resources, resolve
 * translations, and build tap recognizers and data triggers.
 */
using System;
using WelvaDex.App.ViewModels.Timeline;
using WelvaDex.Core.Translate;
using WelvaDex.Core.UI.Controls;
using WelvaDex.Core.UI.Controls.Fonts;
using Xamarin.Forms;

namespace WelvaDex.App.Views
{
    public partial class TimelinePage : ViewModelBasePage<TimelineViewModel>, IReloadableOnResume
    {
        /// <summary>
        /// Kept as a field, unlike every other control here, which is reachable only through the
        /// view tree once InitializeComponent returns.
        /// </summary>
        GradientFrame titleFrame;
        /// <summary>
        /// Kept as a field like titleFrame. It is assigned only when AddComposer runs.
        /// </summary>
        PlaceholderEditor messageField;

        /// <summary>
        /// Builds and assigns Content once. The four layout rows are header (Auto), timeline
        /// (Star), composer (Auto) and keyboard mask (Auto). The Android top margin of 35 applies
        /// only there, while iOS relies on the safe-area flag instead. The two views added at the
        /// end go last on purpose: the white background lock covers row 1 above the list, overlay
        /// and join band whenever LockedOnBackground is true.
        /// </summary>
        void InitializeComponent()
        {
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            BackgroundColor = Color.White;

            var layout = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                Margin = Device.RuntimePlatform == Device.Android ? new Thickness(0, 35, 0, 0) : new Thickness(0)
            };
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layout.RowDefinitions.Add(new RowDefinition());
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            layout.Children.Add(CreateHeader());
            layout.Children.Add(CreateTimeline());
            layout.Children.Add(CreateLoadingOverlay());
            AddComposer(layout);
            layout.Children.Add(CreateJoinBand());

            var backgroundLock = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White
            };
            Grid.SetRow(backgroundLock, 1);
            backgroundLock.SetBinding(IsVisibleProperty, new Binding("LockedOnBackground", BindingMode.OneWay));
            layout.Children.Add(backgroundLock);

            var keyboardMask = new KeyboardMask();
            Grid.SetRow(keyboardMask, 3);
            layout.Children.Add(keyboardMask);

            Content = layout;
        }

        /// <summary>
        /// Builds a three-by-three header grid with columns of 50, Star and 50, and rows of 28,
        /// Star and 1. The menu sits on the left, the title pill in the middle and the talkline
        /// icon on the right in row 0. Row 1 holds either the connected-users text or the
        /// connecting banner, and row 2 holds the one-pixel separator. Each tappable spot is an
        /// icon plus a BoxView added after it in the same cell. The BoxView is higher in z-order,
        /// so it receives the tap.
        /// </summary>
        Grid CreateHeader()
        {
            var header = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                Margin = new Thickness(0),
                RowSpacing = 0
            };
            // Pins the header to row 0 of the outer page grid. The column and row sizes below are
            // in device-independent units.
            Grid.SetRow(header, 0);
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });
            // The 28-unit first row holds the menu, title pill and talkline icon. The Star row
            // takes what is left of the Auto-sized header height.
            header.RowDefinitions.Add(new RowDefinition { Height = 28 });
            header.RowDefinitions.Add(new RowDefinition());
            header.RowDefinitions.Add(new RowDefinition { Height = 1 });

            var menuIcon = new IcoFontIcon
            {
                Margin = new Thickness(0),
                FontSize = 26,
                TextColor = Color.FromHex("#666666"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            menuIcon.SetValue(IcoFontIcon.IconProperty, IcoFont.NavigationMenu);
            Grid.SetColumn(menuIcon, 0);
            header.Children.Add(menuIcon);

            // The badge shares cell (0,0) with the menu icon. Its left margin of 18 and top margin
            // of 12 push its 14-unit circle up and to the right of the centred icon, so it reads
            // as a dot on the icon.
            var notificationsBadge = new GradientCircle
            {
                Margin = new Thickness(18, 12, 0, 0),
                HeightRequest = 14,
                WidthRequest = 14,
                StartColor = StaticResource<Color>("dangerColor"),
                EndColor = StaticResource<Color>("dangerColor"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(notificationsBadge, 0);
            Grid.SetColumn(notificationsBadge, 0);
            // Bound one-way, so the badge appears or disappears whenever the view model's
            // HasNotifications changes.
            notificationsBadge.SetBinding(IsVisibleProperty, new Binding("HasNotifications", BindingMode.OneWay));
            notificationsBadge.SetValue(GradientCircle.OrientationProperty, OrientationValues.Horizontal);
            notificationsBadge.SetValue(GradientCircle.BorderColorProperty, Color.White);
            notificationsBadge.SetValue(GradientCircle.BorderWidthProperty, 1);
            header.Children.Add(notificationsBadge);

            // Invisible hit area over the whole menu cell. Because it is added after the icon and
            // the badge, taps in that cell reach OpenMenuCommand rather than the icons.
            var menuTapArea = new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill
            };
            Grid.SetRow(menuTapArea, 0);
            Grid.SetColumn(menuTapArea, 0);
            menuTapArea.GestureRecognizers.Add(Tap("OpenMenuCommand"));
            header.Children.Add(menuTapArea);

            // A horizontal strip of lock icon, title and eye icon. It is centred, so the pill
            // around it grows with the title until TailTruncation cuts it.
            var titleContent = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };

            var privateIcon = new IcoFontIcon
            {
                FontSize = 10,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.FromHex("#FF5F55"),
                Margin = new Thickness(0)
            };
            privateIcon.SetValue(IcoFontIcon.IconProperty, IcoFont.Lock);
            // Shown only when the bound topic reports IsPrivate. A null Topic leaves the path
            // unresolved.
            privateIcon.SetBinding(IsVisibleProperty, new Binding("Topic.IsPrivate", BindingMode.OneWay));
            titleContent.Children.Add(privateIcon);

            var titleLabel = new Label
            {
                FontFamily = "MavenPro-Regular",
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(5, 1),
                FontSize = 14,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                TextColor = StaticResource<Color>("secondary")
            };
            titleLabel.SetBinding(Label.TextProperty, new Binding("Title", BindingMode.OneWay));
            titleContent.Children.Add(titleLabel);

            var viewerIcon = new IcoFontIcon
            {
                FontSize = 14,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.FromHex("#C5C4C2")
            };
            viewerIcon.SetValue(IcoFontIcon.IconProperty, IcoFont.Eye);
            // The eye icon marks a viewer who is not a member, so it is the inverse of IsMember. It
            // is bound through the trigger, as a trigger's plain value would replace the binding.
            viewerIcon.IsVisible = false;
            viewerIcon.Triggers.Add(Trigger(typeof(IcoFontIcon), "IsInitializing", "False",
                new Setter { Property = IsVisibleProperty, Value = new Binding("IsMember", converter: StaticResource<IValueConverter>("invertedBoolConverter")) }));
            titleContent.Children.Add(viewerIcon);

            // The pill-shaped title background: a vertical gradient between two close greys with a
            // corner radius of 12. It is stored in the titleFrame field.
            titleFrame = new GradientFrame
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0),
                Padding = new Thickness(10, 2),
                Content = titleContent
            };
            titleFrame.SetValue(GradientFrame.StartColorProperty, Color.FromHex("#E9E8E5"));
            titleFrame.SetValue(GradientFrame.EndColorProperty, Color.FromHex("#ECEBE8"));
            titleFrame.SetValue(GradientFrame.OrientationProperty, OrientationValues.Vertical);
            titleFrame.SetValue(GradientFrame.CornerRadiusProperty, 12);
            Grid.SetColumn(titleFrame, 1);
            header.Children.Add(titleFrame);

            // Transparent hit area over the title column, added after the pill so the tap goes to
            // TopicDetailsClickCommand. It spans only row 0 by default.
            var topicDetailsTapArea = new BoxView
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(topicDetailsTapArea, 1);
            topicDetailsTapArea.GestureRecognizers.Add(Tap("TopicDetailsClickCommand"));
            // While ShowJoinBand is true, the tap area grows to span rows 0 and 1. That covers the
            // space the connected-users label gives up, since the label hides under the same flag.
            topicDetailsTapArea.Triggers.Add(Trigger(typeof(BoxView), "ShowJoinBand", "True",
                new Setter { Property = Grid.RowSpanProperty, Value = 2 }));
            header.Children.Add(topicDetailsTapArea);

            // The right-hand icon is an embedded image resource named by AssetID. AspectFit keeps
            // its proportions inside the 50-unit column.
            var talklineIcon = new EmbeddedAsset
            {
                AssetID = "WelvaDex.Core.UI.Assets.Icons.speech-bubble-symbol.png",
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(talklineIcon, 2);
            header.Children.Add(talklineIcon);

            // Added after the icon in column 2, so taps there run TalklineCommand.
            var talklineTapArea = new BoxView();
            Grid.SetColumn(talklineTapArea, 2);
            talklineTapArea.GestureRecognizers.Add(Tap("TalklineCommand"));
            header.Children.Add(talklineTapArea);

            var connectedUsersLabel = new Label
            {
                FontFamily = "MavenPro-Regular",
                LineBreakMode = LineBreakMode.TailTruncation,
                FontSize = 12,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#999999"),
                Margin = new Thickness(2, 2, 2, 5)
            };
            Grid.SetColumnSpan(connectedUsersLabel, 3);
            Grid.SetRow(connectedUsersLabel, 1);
            connectedUsersLabel.SetBinding(Label.TextProperty, new Binding("ConnectedUsers", BindingMode.OneWay));
            connectedUsersLabel.SetBinding(IsVisibleProperty, new Binding("ShowJoinBand", BindingMode.OneWay, StaticResource<IValueConverter>("invertedBoolConverter")));
            header.Children.Add(connectedUsersLabel);

            // A white panel in the same row-1 cells as the connected-users label, added after it.
            // While IsConnectingWebsockets is true it covers that label with a spinner and the
            // translated CONNECTING text.
            var connectingPanel = new StackLayout { BackgroundColor = Color.White };
            Grid.SetRow(connectingPanel, 1);
            Grid.SetColumnSpan(connectingPanel, 3);
            connectingPanel.SetBinding(IsVisibleProperty, new Binding("IsConnectingWebsockets", BindingMode.OneWay));

            var connectingContent = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 1
            };

            // The iOS spinner is scaled to 0.6 instead of being resized. Android instead gets an
            // explicit 12 by 12 request just below. The visibility and IsRunning bindings that
            // follow keep it from animating while hidden.
            var connectingIndicator = new ActivityIndicator
            {
                Scale = Device.RuntimePlatform == Device.iOS ? 0.6 : 1,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Color = StaticResource<Color>("actionColor")
            };
            if (Device.RuntimePlatform == Device.Android)
            {
                connectingIndicator.HeightRequest = 12;
                connectingIndicator.WidthRequest = 12;
            }
            connectingIndicator.SetBinding(IsVisibleProperty, new Binding("IsConnectingWebsockets", BindingMode.OneWay));
            connectingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsConnectingWebsockets", BindingMode.OneWay));
            connectingContent.Children.Add(connectingIndicator);

            connectingContent.Children.Add(new Label
            {
                FontFamily = "MavenPro-Regular",
                Text = Translate(new TranslateExtension { Key = "CONNECTING" }),
                LineBreakMode = LineBreakMode.TailTruncation,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = StaticResource<Color>("actionColor"),
                Margin = new Thickness(0, 2)
            });

            connectingPanel.Children.Add(connectingContent);
            header.Children.Add(connectingPanel);

            // A one-unit line filling the header's third row. Its colour has an alpha channel, so
            // it is a semi-transparent grey.
            var headerSeparator = new StackLayout
            {
                HeightRequest = 1,
                BackgroundColor = Color.FromHex("#66D8D9D8"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(headerSeparator, 2);
            Grid.SetColumnSpan(headerSeparator, 3);
            header.Children.Add(headerSeparator);

            return header;
        }

        /// <summary>
        /// The message list in row 1 of the page grid. Items come from Elements, and the
        /// TimelineTemplateSelector resource picks the cell template. HasUnevenRows lets each entry
        /// size itself. Selection is turned off, so taps are left to the cells' own handling.
        /// </summary>
        ListView CreateTimeline()
        {
            var timeline = new ListView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                BackgroundColor = Color.White,
                ItemTemplate = StaticResource<DataTemplate>("TimelineTemplateSelector"),
                IsPullToRefreshEnabled = true,
                SeparatorVisibility = SeparatorVisibility.None,
                HasUnevenRows = true,
                SelectionMode = ListViewSelectionMode.None
            };
            // Pull-to-refresh runs RefreshCommand. IsRefreshing is read one-way, so the view model
            // must set it back to false to stop the spinner.
            Grid.SetRow(timeline, 1);
            timeline.SetBinding(ListView.ItemsSourceProperty, new Binding("Elements", BindingMode.OneWay));
            timeline.SetBinding(ListView.RefreshCommandProperty, "RefreshCommand");
            timeline.SetBinding(ListView.IsRefreshingProperty, new Binding("IsRefreshing", BindingMode.OneWay));
            // Hidden while IsInitializing is true. The loading overlay uses the same flag
            // un-inverted, so exactly one of the two is shown in row 1.
            timeline.SetBinding(IsVisibleProperty, new Binding("IsInitializing", BindingMode.OneWay, StaticResource<IValueConverter>("invertedBoolConverter")));
            return timeline;
        }

        /// <summary>
        /// A semi-transparent white layer over row 1, shown only while IsInitializing. It centres a
        /// muted spinner and the translated LOADING text.
        /// </summary>
        StackLayout CreateLoadingOverlay()
        {
            var overlay = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("#6BFFFFFF")
            };
            Grid.SetRow(overlay, 1);
            overlay.SetBinding(IsVisibleProperty, new Binding("IsInitializing", BindingMode.OneWay));

            var content = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var loadingIndicator = new ActivityIndicator
            {
                Color = StaticResource<Color>("muted"),
                HeightRequest = 20,
                WidthRequest = 20,
                HorizontalOptions = LayoutOptions.Center
            };
            // Uses the string form of SetBinding, so this binding takes IsRunning's default mode
            // rather than the explicit OneWay used elsewhere.
            loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsInitializing");
            content.Children.Add(loadingIndicator);

            content.Children.Add(new Label
            {
                FontFamily = "MavenPro-Regular",
                FontSize = 14,
                Text = Translate(new TranslateExtension { Key = "LOADING" }),
                TextColor = StaticResource<Color>("muted"),
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(7, 0)
            });

            overlay.Children.Add(content);
            return overlay;
        }

        /// <summary>
        /// Adds three siblings directly to the page grid's row 2, all shown only when IsMember is
        /// true. They are a white background, a faint top separator and the composer grid. The
        /// background and separator carry a top margin of 3, and the composer a margin of 1.
        /// </summary>
        void AddComposer(Grid layout)
        {
            var composerBackground = new StackLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 3, 0, 0)
            };
            Grid.SetRow(composerBackground, 2);
            composerBackground.SetBinding(IsVisibleProperty, new Binding("IsMember", BindingMode.OneWay));
            layout.Children.Add(composerBackground);

            var composerSeparator = new StackLayout
            {
                HeightRequest = 1,
                BackgroundColor = Color.FromHex("#33D8D9D8"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 3, 0, 0)
            };
            Grid.SetRow(composerSeparator, 2);
            composerSeparator.SetBinding(IsVisibleProperty, new Binding("IsMember", BindingMode.OneWay));
            layout.Children.Add(composerSeparator);

            // Composer columns are 40, Star and 40. The attachment clip fills the left column and
            // the editor the middle one. The round main button spans all three and aligns End, so
            // it lands at the bottom right over the right column.
            var composer = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 0,
                RowSpacing = 0,
                Margin = new Thickness(0, 1, 0, 0)
            };
            Grid.SetRow(composer, 2);
            composer.SetBinding(IsVisibleProperty, new Binding("IsMember", BindingMode.OneWay));
            composer.ColumnDefinitions.Add(new ColumnDefinition { Width = 40 });
            composer.ColumnDefinitions.Add(new ColumnDefinition());
            composer.ColumnDefinitions.Add(new ColumnDefinition { Width = 40 });

            var attachmentIcon = new IcoFontIcon
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#999999")
            };
            attachmentIcon.SetValue(IcoFontIcon.IconProperty, IcoFont.Clip);
            Grid.SetColumn(attachmentIcon, 0);
            composer.Children.Add(attachmentIcon);

            // Taps over the clip icon run SendAttachment. The BoxView is added after the icon, so
            // it receives the tap.
            var attachmentTapArea = new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(attachmentTapArea, 0);
            attachmentTapArea.GestureRecognizers.Add(Tap("SendAttachment"));
            composer.Children.Add(attachmentTapArea);

            // An editor whose height follows its text through AutoSize TextChanges. It carries a
            // translated placeholder from the chatroom area and the chat keyboard.
            messageField = new PlaceholderEditor
            {
                Placeholder = Translate(new TranslateExtension { Area = Area.chatroom, Key = "WRITE_SOMETHING" }),
                PlaceholderColor = Color.FromHex("#C0C0C0"),
                BackgroundColor = Color.White,
                AutoSize = EditorAutoSizeOption.TextChanges,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 13,
                Keyboard = Keyboard.Chat,
                FontFamily = "MavenPro-Regular",
                Margin = new Thickness(3)
            };
            Grid.SetColumn(messageField, 1);
            // Two-way, so the typed text reaches Message, which the main button posts.
            messageField.SetBinding(Editor.TextProperty, new Binding("Message", BindingMode.TwoWay));
            // Focus and blur are forwarded to the view model as commands through the editor's
            // bindable properties.
            messageField.SetBinding(PlaceholderEditor.OnFocusCommandProperty, "OnFocusCommand");
            messageField.SetBinding(PlaceholderEditor.OnBlurCommandProperty, "OnBlurCommand");
            messageField.SetValue(PlaceholderEditor.ShowInputAccesoryViewProperty, false);
            composer.Children.Add(messageField);

            // A 52-unit circle, larger than the 40-unit column. The negative right margin of 6 and
            // vertical margins of 4 let it overflow the composer's edges. It starts grey, and the
            // triggers below recolour it green while IsTypingMessage is true and blue while
            // IsMicrophoneEnabled is true.
            var mainButton = new GradientCircle
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                HeightRequest = 52,
                WidthRequest = 52,
                Margin = new Thickness(0, -4, -6, -4)
            };
            mainButton.SetBinding(IsVisibleProperty, new Binding("IsMember", BindingMode.OneWay));
            Grid.SetColumnSpan(mainButton, 3);
            mainButton.SetValue(GradientCircle.StartColorProperty, Color.FromHex("#CCCCCC"));
            mainButton.SetValue(GradientCircle.EndColorProperty, Color.FromHex("#C6C7C8"));
            mainButton.SetValue(GradientCircle.OrientationProperty, OrientationValues.Vertical);
            mainButton.Triggers.Add(Trigger(typeof(GradientCircle), "IsTypingMessage", "true",
                new Setter { Property = GradientCircle.StartColorProperty, Value = Color.FromHex("#0acc8d") },
                new Setter { Property = GradientCircle.EndColorProperty, Value = Color.FromHex("#0fe09c") }));
            mainButton.Triggers.Add(Trigger(typeof(GradientCircle), "IsMicrophoneEnabled", "true",
                new Setter { Property = GradientCircle.StartColorProperty, Value = Color.FromHex("#00a5ff") },
                new Setter { Property = GradientCircle.EndColorProperty, Value = Color.FromHex("#00c6ff") }));
            composer.Children.Add(mainButton);

            // The mic and send icons sit at the same bottom-right spot with equal margins. The mic
            // hides while typing and turns white when the microphone is on. The send icon shows
            // only while typing, so at most one of the two shows at a time.
            var microphoneIcon = new IcoFontIcon
            {
                TextColor = StaticResource<Color>("muted"),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(9, 11)
            };
            microphoneIcon.SetValue(IcoFontIcon.IconProperty, IcoFont.Mic);
            Grid.SetColumnSpan(microphoneIcon, 3);
            microphoneIcon.Triggers.Add(Trigger(typeof(IcoFontIcon), "IsTypingMessage", "true",
                new Setter { Property = IsVisibleProperty, Value = false }));
            microphoneIcon.Triggers.Add(Trigger(typeof(IcoFontIcon), "IsMicrophoneEnabled", "true",
                new Setter { Property = Label.TextColorProperty, Value = Color.White }));
            composer.Children.Add(microphoneIcon);

            var sendIcon = new IcoFontIcon
            {
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(9, 11)
            };
            sendIcon.SetBinding(IsVisibleProperty, new Binding("IsTypingMessage", BindingMode.OneWay));
            sendIcon.SetValue(IcoFontIcon.IconProperty, IcoFont.PaperPlane);
            Grid.SetColumnSpan(sendIcon, 3);
            composer.Children.Add(sendIcon);

            // Same size, alignment and negative margins as the main button, so its hit area
            // matches the circle. It is added last, above both icons, and routes taps to
            // MainButtonCommand.
            var mainButtonTapArea = new BoxView
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(0, -4, -6, -4),
                HeightRequest = 52,
                WidthRequest = 52
            };
            Grid.SetColumnSpan(mainButtonTapArea, 3);
            mainButtonTapArea.GestureRecognizers.Add(Tap("MainButtonCommand"));
            composer.Children.Add(mainButtonTapArea);

            layout.Children.Add(composer);
        }

        /// <summary>
        /// A dark translucent layer over row 1, shown while ShowJoinBand is true. It is added after
        /// the timeline and loading overlay, so it covers both. It holds a white card at the top
        /// with the topic picture, title, optional summary, member count and join button, and a
        /// grey refresh button at the bottom.
        /// </summary>
        Grid CreateJoinBand()
        {
            var joinBand = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0,
                BackgroundColor = Color.FromHex("#AA000000")
            };
            Grid.SetRow(joinBand, 1);
            joinBand.SetBinding(IsVisibleProperty, new Binding("ShowJoinBand", BindingMode.OneWay));

            var topicCard = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };

            var topicPicture = new RoundPicture
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.Transparent,
                HeightRequest = 65,
                WidthRequest = 65
            };
            // The picture binds to the whole Topic through avatarConverter, with "thumbnail" as
            // the converter parameter.
            topicPicture.SetBinding(RoundPicture.SourceProperty, new Binding("Topic", BindingMode.OneWay, StaticResource<IValueConverter>("avatarConverter"), "thumbnail"));
            topicCard.Children.Add(topicPicture);

            var topicTitle = new Label
            {
                FontFamily = "MavenPro-Bold",
                LineBreakMode = LineBreakMode.TailTruncation,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.FromHex("#333333"),
                FontSize = 15,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(5, 0)
            };
            topicTitle.SetBinding(Label.TextProperty, new Binding("Title", BindingMode.OneWay));
            topicCard.Children.Add(topicTitle);

            var summary = new Grid
            {
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The quoted summary row is shown only when isNotNullOrWhiteSpaceConverter accepts
            // Topic.Summary. Its columns are Auto, Star and Auto, so the quotes hug the truncated
            // text.
            summary.SetBinding(IsVisibleProperty, new Binding("Topic.Summary", converter: StaticResource<IValueConverter>("isNotNullOrWhiteSpaceConverter")));
            summary.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            summary.ColumnDefinitions.Add(new ColumnDefinition());
            summary.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var openQuote = new IcoFontIcon
            {
                FontSize = 14,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.FromHex("#33333333"),
                Opacity = 0.6
            };
            openQuote.SetValue(IcoFontIcon.IconProperty, IcoFont.QuoteLeft);
            summary.Children.Add(openQuote);

            var summaryLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.FromHex("#333333"),
                FontFamily = "MavenPro-Regular",
                LineBreakMode = LineBreakMode.TailTruncation,
                FontSize = 13
            };
            Grid.SetColumn(summaryLabel, 1);
            summaryLabel.SetBinding(Label.TextProperty, new Binding("Topic.Summary", BindingMode.OneWay));
            summary.Children.Add(summaryLabel);

            var closeQuote = new IcoFontIcon
            {
                FontSize = 14,
                VerticalOptions = LayoutOptions.End,
                TextColor = Color.FromHex("#33333333"),
                Opacity = 0.6
            };
            Grid.SetColumn(closeQuote, 2);
            closeQuote.SetValue(IcoFontIcon.IconProperty, IcoFont.QuoteRight);
            summary.Children.Add(closeQuote);

            topicCard.Children.Add(summary);

            // Two equal Star columns: the member count sits in the left half, and the join button
            // is pushed to the right edge of the right half.
            var footer = new Grid
            {
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0)
            };
            footer.ColumnDefinitions.Add(new ColumnDefinition());
            footer.ColumnDefinitions.Add(new ColumnDefinition());

            var members = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(8)
            };

            var membersIcon = new IcoFontIcon
            {
                TextColor = Color.FromHex("#333333"),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0),
                FontSize = 13
            };
            membersIcon.SetValue(IcoFontIcon.IconProperty, IcoFont.Users);
            members.Children.Add(membersIcon);

            var membersLabel = new Label
            {
                FontFamily = "MavenPro-Regular",
                TextColor = Color.FromHex("#333333"),
                FontSize = 13,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.Center
            };
            membersLabel.SetBinding(Label.TextProperty, new Binding("Topic.MemberCountTitle", BindingMode.OneWay));
            members.Children.Add(membersLabel);

            footer.Children.Add(members);

            var joinButton = new GradientFrame
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(3),
                Content = new Label
                {
                    Margin = new Thickness(14, 5),
                    Text = Translate(new TranslateExtension { Area = Area.topic, Key = "TOPIC_JOIN_NOW" }),
                    FontFamily = "MavenPro-Regular",
                    FontSize = 13,
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.Center
                }
            };
            // JoinCommand is bound through TappeableNControlView.TapCommandProperty on the frame,
            // not through a gesture recognizer like the other tap targets here.
            joinButton.SetBinding(TappeableNControlView.TapCommandProperty, "JoinCommand");
            joinButton.SetBinding(IsVisibleProperty, new Binding("ShowJoinBand", BindingMode.OneWay));
            Grid.SetColumn(joinButton, 1);
            joinButton.SetValue(GradientFrame.CornerRadiusProperty, 4);
            joinButton.SetValue(GradientFrame.StartColorProperty, Color.FromHex("#FF487C"));
            joinButton.SetValue(GradientFrame.EndColorProperty, Color.FromHex("#FF526F"));
            footer.Children.Add(joinButton);

            topicCard.Children.Add(footer);

            // The card is aligned to Start, so it sits at the top of the band with margins of 15
            // and 25. The refresh frame added next is aligned to End, so the two share the band's
            // single cell without overlapping.
            joinBand.Children.Add(new Frame
            {
                HasShadow = false,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(5, 10),
                Margin = new Thickness(15, 25),
                CornerRadius = 10f,
                BackgroundColor = Color.White,
                Content = topicCard
            });

            var refreshIcon = new IcoFontIcon
            {
                FontSize = 14,
                TextColor = Color.FromHex("#666666")
            };
            refreshIcon.SetValue(IcoFontIcon.IconProperty, IcoFont.Refresh);

            var refreshContent = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 4,
                HorizontalOptions = LayoutOptions.Center
            };
            refreshContent.Children.Add(refreshIcon);
            // The Format "{0} ..." is passed with the REFRESH key, so the translated word is
            // followed by an ellipsis.
            refreshContent.Children.Add(new Label
            {
                Text = Translate(new TranslateExtension { Format = "{0} ...", Key = "REFRESH" }),
                Margin = new Thickness(0, 10),
                HorizontalTextAlignment = TextAlignment.Center,
                FontFamily = "MavenPro-Regular",
                FontSize = 14,
                TextColor = Color.FromHex("#666666")
            });

            var refreshButton = new Frame
            {
                HasShadow = false,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.End,
                BackgroundColor = Color.FromHex("#E3E3E3"),
                Padding = new Thickness(12, 0),
                Margin = new Thickness(10),
                Content = refreshContent
            };
            // Runs the same RefreshCommand as the list's pull-to-refresh, so the content can be
            // refreshed even though the band covers the list.
            refreshButton.GestureRecognizers.Add(Tap("RefreshCommand"));
            joinBand.Children.Add(refreshButton);

            return joinBand;
        }

        /// <summary>
        /// Reads only the application-level resource dictionary, never the page's own resources.
        /// The cast to T throws InvalidCastException if the stored value is of another type.
        /// </summary>
        static T StaticResource<T>(string key)
        {
            return (T)Application.Current.Resources[key];
        }

        static string Translate(TranslateExtension extension)
        {
            // Resolves a translation at build time by calling the markup extension's ProvideValue
            // with a null service provider. The string is fixed once, so a later change of
            // language does not reach these labels.
            return (string)extension.ProvideValue(null);
        }

        /// <summary>
        /// A single-tap recognizer whose Command is bound by path against the binding context the
        /// recognizer gets from the page. A missing command path leaves the tap doing nothing.
        /// </summary>
        static TapGestureRecognizer Tap(string commandPath)
        {
            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            return tap;
        }

        /// <summary>
        /// Wraps a one-way DataTrigger. Value is kept as the given string, and the setters are
        /// added in the order passed. For example, Trigger(typeof(BoxView), "ShowJoinBand", "True",
        /// setter) applies setter while ShowJoinBand matches "True".
        /// </summary>
        static DataTrigger Trigger(Type targetType, string path, string value, params Setter[] setters)
        {
            var trigger = new DataTrigger(targetType)
            {
                Binding = new Binding(path, BindingMode.OneWay),
                Value = value
            };
            // Each setter is added to the trigger's Setters collection in turn, so callers can
            // pass one setter or several.
            foreach (var setter in setters)
                trigger.Setters.Add(setter);
            return trigger;
        }
    }
}
