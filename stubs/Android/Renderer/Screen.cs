// Stands in for Xamarin.Forms' Android renderers: shows the page on top as text and turns taps and typing into the views' events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using CarouselView.FormsPlugin.Abstractions;
using Rg.Plugins.Popup.Services;
using WelvaDex.Core.UI.Controls;
using WelvaDex.Core.UI.Controls.Fonts;
using WelvaDex.Core.UI.Effects;
using WelvaDex.Stubs.Android.Devices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace WelvaDex.Stubs.Android.Renderer
{
    /// <summary>
    /// The device's screen. Call it on the main thread: Show lists the visible views of the page
    /// on top, numbering those that can be tapped or typed in; Tap, Type, Hold and Back act on
    /// the numbers of the last Show. Track (run after each piece of main-thread work) sends
    /// Appearing and Disappearing as pages come on and leave the screen.
    /// </summary>
    public class Screen
    {
        private class Item
        {
            public Action Tap;
            public Action<string> Type;
            public Action Hold;
            public bool Disabled;
        }

        private class Dialog
        {
            public string Title;
            public string Message;
            public List<(string Text, Action Choose)> Buttons = new List<(string, Action)>();
            public Action Cancel;
            public PromptArguments Prompt;
            public string Typed;
        }

        private readonly List<Item> items = new List<Item>();
        private readonly List<Action> pulls = new List<Action>();
        private readonly List<Dialog> dialogs = new List<Dialog>();
        private readonly ConditionalWeakTable<object, View> carouselPages = new ConditionalWeakTable<object, View>();
        private readonly ConditionalWeakTable<ListView, ConditionalWeakTable<object, Cell>> listCells = new ConditionalWeakTable<ListView, ConditionalWeakTable<object, Cell>>();
        private List<Page> shown = new List<Page>();
        private StringBuilder text;

        /// <summary>
        /// The app's own back policy (MainActivity.OnBackPressed): true swallows the back button.
        /// </summary>
        public Func<bool> SwallowBack { get; set; }

        public Screen()
        {
            WelvaDex.Stubs.Android.Platform.MainThread.AfterEach += Track;

            // The alerts and action sheets the platform shows for Page.DisplayAlert/ActionSheet.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) =>
            {
                var dialog = new Dialog { Title = args.Title, Message = args.Message, Cancel = () => args.SetResult(false) };
                if (args.Accept != null)
                    dialog.Buttons.Add((args.Accept, () => args.SetResult(true)));
                if (args.Cancel != null)
                    dialog.Buttons.Add((args.Cancel, () => args.SetResult(false)));
                Open(dialog);
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) =>
            {
                var dialog = new Dialog { Title = args.Title, Cancel = () => args.SetResult(null) };
                foreach (var button in new[] { args.Destruction }.Concat(args.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { args.Cancel }).Where(b => b != null))
                    dialog.Buttons.Add((button, () => args.SetResult(button)));
                Open(dialog);
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, args) =>
            {
                var dialog = new Dialog { Title = args.Title, Message = args.Message, Prompt = args, Typed = args.InitialValue, Cancel = () => args.SetResult(null) };
                dialog.Buttons.Add((args.Accept, () => args.SetResult(dialog.Typed ?? string.Empty)));
                dialog.Buttons.Add((args.Cancel, () => args.SetResult(null)));
                Open(dialog);
            });
        }

        /// <summary>
        /// Dialogs may be asked for from any thread; the screen changes on the main thread.
        /// </summary>
        private void Open(Dialog dialog) => WelvaDex.Stubs.Android.Platform.MainThread.Post(() => dialogs.Add(dialog));

        #region Pages on screen

        /// <summary>
        /// The pages on screen, outermost first: the top modal page (or the main page) and the
        /// pages it shows.
        /// </summary>
        private static List<Page> ShownPages()
        {
            var pages = new List<Page>();
            var main = Application.Current?.MainPage;
            if (main == null)
                return pages;

            void Add(Page page)
            {
                if (page == null)
                    return;
                pages.Add(page);
                switch (page)
                {
                    case NavigationPage navigation:
                        Add(navigation.CurrentPage);
                        break;
                    case FlyoutPage flyout:
                        Add(flyout.Flyout);
                        Add(flyout.Detail);
                        break;
                    case TabbedPage tabbed:
                        Add(tabbed.CurrentPage);
                        break;
                }
            }

            Add(main.Navigation.ModalStack.LastOrDefault() ?? main);
            return pages;
        }

        private static readonly System.Reflection.PropertyInfo isPlatformEnabled =
            typeof(VisualElement).GetProperty("IsPlatformEnabled", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);

        public void Track()
        {
            var now = ShownPages();
            // A page with a renderer is platform-enabled: its pending alerts go out.
            foreach (var page in now.Concat(PopupNavigation.Instance.PopupStack))
                if (!(bool)isPlatformEnabled.GetValue(page))
                    isPlatformEnabled.SetValue(page, true);
            foreach (var page in shown.Except(now).Reverse())
                page.SendDisappearing();
            var appearing = now.Except(shown).ToList();
            shown = now;
            foreach (var page in appearing)
                page.SendAppearing();
        }

        #endregion

        #region Show

        public string Show()
        {
            items.Clear();
            text = new StringBuilder();
            var dialog = dialogs.FirstOrDefault();
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            var pages = ShownPages();

            if (InternalNotification.Shown is { } toast && toast.Options.OnTapAction != null)
                Line(0, Number(new Item { Tap = () => InternalNotification.Go() }), $"[toast] {toast.Message.Replace("\r\n", " / ")} (Go)");

            if (dialog != null)
            {
                Line(0, null, $"== dialog: {dialog.Title} ==");
                if (!string.IsNullOrEmpty(dialog.Message))
                    Line(1, null, dialog.Message);
                if (dialog.Prompt != null)
                    Line(0, Number(new Item { Type = t => dialog.Typed = t }), $"[entry] \"{dialog.Typed}\" ({dialog.Prompt.Placeholder})");
                foreach (var (label, choose) in dialog.Buttons)
                    Line(0, Number(new Item { Tap = () => { dialogs.Remove(dialog); choose(); } }), $"[button] {label}");
            }
            else if (popup != null)
            {
                Line(0, null, $"== popup {popup.GetType().Name}{Title(popup)} ==");
                Walk(popup.Content, 1);
            }
            else if (pages.Count == 0)
            {
                Line(0, null, "== (no page) ==");
            }
            else
            {
                // A flyout (master) page is on screen only while presented.
                pages = pages.Where(p => !(p.Parent is FlyoutPage flyout && flyout.Flyout == p && !flyout.IsPresented)).ToList();
                Line(0, null, "== " + string.Join(" > ", pages.Select(p => p.GetType().Name + Title(p))) + " ==");
                foreach (var page in pages.OfType<ContentPage>())
                {
                    if (pages.Count(p => p is ContentPage) > 1)
                        Line(0, null, $"-- {page.GetType().Name} --");
                    Walk(page.Content, 1);
                }
            }

            // Pulls are numbered last, so the views keep their numbers.
            foreach (var pull in pulls)
                Line(0, Number(new Item { Tap = pull }), "[pull] (pulls the list down to refresh it)");
            pulls.Clear();
            return text.ToString();
        }

        private static string Title(Page page) => string.IsNullOrWhiteSpace(page.Title) ? string.Empty : $" \"{page.Title}\"";

        private int? Number(Item item, string disabled = null)
        {
            item.Disabled = !string.IsNullOrEmpty(disabled);
            items.Add(item);
            return items.Count;
        }

        private void Line(int depth, int? number, string content)
        {
            var prefix = number == null ? "    " : $"{number,3}.";
            text.Append(prefix).Append(' ', depth * 2 + 1).AppendLine(content);
        }

        private void Walk(Element element, int depth)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
                return;

            var disabled = element is VisualElement v && !v.IsEnabled ? " (disabled)" : string.Empty;
            switch (element)
            {
                case Entry entry:
                    Line(depth, Number(new Item { Type = TypeInto(entry) }, disabled),
                        $"[entry] \"{(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}\"{Hint(entry.Placeholder)}{disabled}");
                    return;
                case Editor editor:
                    Line(depth, Number(new Item { Type = TypeInto(editor) }, disabled), $"[editor] \"{editor.Text}\"{Hint(editor.Placeholder)}{disabled}");
                    return;
                case Button button:
                    Line(depth, Number(new Item { Tap = () => ((IButtonController)button).SendClicked() }, disabled), $"[button] {button.Text}{disabled}");
                    return;
                case Switch toggle:
                    Line(depth, Number(new Item { Tap = () => toggle.IsToggled = !toggle.IsToggled }, disabled), $"[switch] {(toggle.IsToggled ? "on" : "off")}{disabled}");
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        Line(depth, null, "(busy)");
                    return;
                case ListView list:
                    WalkList(list, depth);
                    return;
                case CarouselViewControl carousel:
                    Walk(CarouselPage(carousel), depth);
                    return;
            }

            // The dots (unread marks): a small bare circle, a picture's visible badges.
            if (element is GradientCircle circle && circle.Content == null && circle.WidthRequest < 20 || element is RoundPicture picture && picture.Badges.Any(b => b.IsVisible))
                Line(depth, null, "(dot)");

            if (element is Refractored.XamForms.PullToRefresh.PullToRefreshLayout pull && pull.IsPullToRefreshEnabled)
                pulls.Add(() => pull.SendRefresh());
            var tap = TapAction(element);
            var hold = LongPressEffect.GetCommand(element) != null ? () => LongPressEffect.LongPressAction(element) : (Action)null;
            var own = OwnText(element);
            if (tap != null || hold != null)
            {
                var summary = own ?? FirstText(element) ?? CellText(element);
                Line(depth, Number(new Item { Tap = tap, Hold = hold }, disabled),
                    $"[{(tap != null ? "tap" : "hold")}] {element.GetType().Name}{(summary == null ? string.Empty : ": " + summary)}{(tap != null && hold != null ? " (hold too)" : string.Empty)}{disabled}");
                depth++;
            }
            else if (own != null)
            {
                Line(depth, null, own);
            }

            foreach (var child in element.LogicalChildren)
                Walk(child, depth);
        }

        private VisualElement focused;

        /// <summary>
        /// Typing goes to the view with the focus (the keyboard's): the focus moves to it first, and its
        /// MaxLength cuts the text as Android does.
        /// </summary>
        private Action<string> TypeInto(InputView field)
            => t => { Focus(field); field.Text = t.Length > field.MaxLength ? t.Substring(0, field.MaxLength) : t; };

        /// <summary>
        /// Focus moves here only when a field is typed into, never on a tap, and it stays until
        /// another field is typed into; on a device, tapping a field focuses it.
        /// </summary>
        private void Focus(VisualElement element)
        {
            if (focused == element)
                return;
            ((IElementController)focused)?.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            focused = element;
            ((IElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
        }

        private static string Hint(string placeholder) => string.IsNullOrEmpty(placeholder) ? string.Empty : $" ({placeholder})";

        /// <summary>
        /// The text a view shows itself: a label's text, an icon's name.
        /// </summary>
        private static string OwnText(Element element)
        {
            switch (element)
            {
                case IcoFontIcon icon:
                    var name = (IcoFont)icon.GetValue(IcoFontIcon.IconProperty);
                    return $"(icon {(name == IcoFont.none ? icon.Icon : name)})";
                case Label label:
                    var value = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                    return string.IsNullOrWhiteSpace(value) ? null : value.Replace("\n", " / ");
                default:
                    return null;
            }
        }

        /// <summary>
        /// The first few texts shown inside a view, joined.
        /// </summary>
        private static string FirstText(Element element)
        {
            IEnumerable<string> Texts(Element parent)
            {
                foreach (var child in parent.LogicalChildren)
                {
                    if (child is VisualElement visual && !visual.IsVisible)
                        continue;
                    var value = OwnText(child) ?? (child as Button)?.Text;
                    if (value != null)
                        yield return value;
                    foreach (var inner in Texts(child))
                        yield return inner;
                }
            }

            // Without text, the kinds of the pictures inside say what it is.
            var texts = Texts(element).Take(3).ToList();
            if (texts.Count == 0)
                texts = Leaves(element).Select(v => $"({v.GetType().Name})").Distinct().Take(2).ToList();
            return texts.Count == 0 ? null : string.Join(" ", texts);
        }

        private static IEnumerable<Element> Leaves(Element parent)
        {
            foreach (var child in parent.LogicalChildren)
            {
                if (child is VisualElement visual && !visual.IsVisible)
                    continue;
                if (child.LogicalChildren.Count == 0 && !(child is BoxView))
                    yield return child;
                foreach (var leaf in Leaves(child))
                    yield return leaf;
            }
        }

        /// <summary>
        /// For a view laid over others in a grid cell (a tap area): the text of what lies under it.
        /// </summary>
        private static string CellText(Element element)
        {
            if (!(element is View view) || !(view.Parent is Grid grid))
                return null;

            return grid.Children.TakeWhile(c => c != view)
                       .Where(c => c.IsVisible && Grid.GetRow(c) == Grid.GetRow(view) && Grid.GetColumn(c) == Grid.GetColumn(view))
                       .Select(c => OwnText(c) ?? FirstText(c)).LastOrDefault(t => t != null);
        }

        /// <summary>
        /// What a tap on the view does: its tap gestures, its press effect, its NControl touch.
        /// </summary>
        private static Action TapAction(Element element)
        {
            var actions = new List<Action>();
            if (element is View view)
            {
                var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                // A tap fires the single-tap recognizers. If a view has only multi-tap
                // recognizers, the first of them fires on one tap, whereas on a device it needs
                // its full count of taps.
                foreach (var gesture in taps.Where(g => g.NumberOfTapsRequired <= 1).DefaultIfEmpty(taps.FirstOrDefault()).Where(g => g != null))
                    actions.Add(() => gesture.SendTapped(view));
            }

            if (ClassicPressEffect.GetCommand(element) != null)
                actions.Add(() => ClassicPressEffect.ClassicPressAction(element));
            if (element is TappeableNControlView control && control.TapCommand != null)
            {
                // The NControl touch is a begin and an end at the same point (1, 1), with no
                // movement in between, whatever the control's size.
                var points = new[] { new NGraphics.Point(1, 1) };
                actions.Add(() => { control.TouchesBegan(points); control.TouchesEnded(points); });
            }

            return actions.Count == 0 ? null : () => actions.ForEach(a => a());
        }

        private void WalkList(ListView list, int depth)
        {
            // As the platform's swipe-to-refresh: enabled while the command allows it, not while refreshing.
            if (list.IsPullToRefreshEnabled && list.RefreshAllowed && !list.IsRefreshing)
                pulls.Add(list.SendRefreshing);
            Walk(list.HeaderElement, depth);
            var cells = list.TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                // Grouped lists are not walked, so their rows and cells are neither shown nor
                // tappable here, unlike on the platform.
                Line(depth, null, "(grouped list: not shown)");
            }
            else
            {
                var known = listCells.GetOrCreateValue(list);
                var source = list.ItemsSource?.Cast<object>().ToList();
                for (int index = 0; index < cells.Count; index++)
                {
                    // A cell appears when first shown, as when it scrolls into view; a new items
                    // source builds new cells, which appear again.
                    var item = source?.ElementAtOrDefault(index);
                    var cell = cells[index];
                    // Null items and value-type items are never tracked, since
                    // ConditionalWeakTable keys must be reference types, so their cells get no
                    // Appearing here; a device sends Appearing for every cell it shows.
                    if (!(item == null || item is ValueType) && (!known.TryGetValue(item, out var shown) || shown != cell))
                    {
                        known.AddOrUpdate(item, cell);
                        cell.SendAppearing();
                    }
                    var row = index;
                    var summary = cell is TextCell textCell ? $": {textCell.Text} {textCell.Detail}".TrimEnd() : string.Empty;
                    Line(depth, Number(new Item { Tap = () => list.NotifyRowTapped(row, cell) }), $"[item {row + 1}]{summary}");
                    if (cell is ViewCell viewCell)
                        Walk(viewCell.View, depth + 1);
                }
            }

            Walk(list.FooterElement, depth);
        }

        /// <summary>
        /// The page shown by a carousel: built once per item from its template, with the item as
        /// BindingContext.
        /// </summary>
        private View CarouselPage(CarouselViewControl carousel)
        {
            var item = carousel.ItemsSource?.Cast<object>().ElementAtOrDefault(carousel.Position);
            if (item == null || carousel.ItemTemplate == null)
                return null;

            return carouselPages.GetValue(item, _ =>
            {
                var template = carousel.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, carousel) : carousel.ItemTemplate;
                var content = template.CreateContent();
                var view = content as View ?? (content as ViewCell)?.View;
                view.BindingContext = item;
                view.Parent = carousel;
                return view;
            });
        }

        #endregion

        #region Commands

        public string Tap(int number)
        {
            var item = Get(number);
            if (item?.Tap == null)
                return $"{number} cannot be tapped";
            item.Tap();
            return null;
        }

        public string Hold(int number)
        {
            var item = Get(number);
            if (item?.Hold == null)
                return $"{number} cannot be held";
            item.Hold();
            return null;
        }

        public string Type(int number, string value)
        {
            var item = Get(number);
            if (item?.Type == null)
                return $"{number} takes no text";
            item.Type(value);
            return null;
        }

        /// <summary>
        /// The back button: a dialog is cancelled; else the app's policy may swallow it; else the
        /// popup on top handles it or closes; else the page on top handles it (a navigation page
        /// pops, a modal page closes).
        /// </summary>
        public string Back()
        {
            var dialog = dialogs.FirstOrDefault();
            if (dialog != null)
            {
                dialogs.Remove(dialog);
                dialog.Cancel();
                return null;
            }

            if (SwallowBack?.Invoke() == true)
                return "back ignored here";

            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (popup != null)
            {
                if (!popup.SendBackButtonPressed())
                    _ = PopupNavigation.Instance.PopAsync();
                return null;
            }

            var main = Application.Current?.MainPage;
            var root = main?.Navigation.ModalStack.LastOrDefault() ?? main;
            if (root == null || !root.SendBackButtonPressed())
                return "nothing to go back to (on the device the app would close)";
            return null;
        }

        private Item Get(int number) => number >= 1 && number <= items.Count && !items[number - 1].Disabled ? items[number - 1] : null;

        #endregion
    }
}
