// Part of the device (stands in for the phone's display and touch): shows the top page as text, sends
// OnAppearing/OnDisappearing as pages come and go, and finds what a tap, a typed text or a check aims at.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Galnetro.Stubs.Phone
{
    sealed class Item
    {
        public string Kind;
        public string Text;
        public string LabelBefore;
        public Element Element;
        public string Line;
    }

    public static class Screen
    {
        static List<Page> _shown = new List<Page>();

        /// <summary>The last screen printed.</summary>
        public static string Last { get; private set; } = string.Empty;

        public static void Print(string line) => Console.WriteLine(line);

        internal static string OneLine(string text) => (text ?? string.Empty).Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');

        /// <summary>The shown pages: the top modal page, else the main page, and each container's
        /// current page down to the one on top.</summary>
        static List<Page> ShownPages()
        {
            var pages = new List<Page>();
            var app = (Activities.Top as FormsAppCompatActivity)?.Application;
            var page = app == null ? null : app.NavigationProxy.ModalStack.LastOrDefault() ?? app.MainPage;
            while (page != null && !pages.Contains(page))
            {
                pages.Add(page);
                page = page is FlyoutPage flyout ? flyout.Detail : (page as IPageContainer<Page>)?.CurrentPage;
            }
            return pages;
        }

        internal static Page TopPage => ShownPages().LastOrDefault();

        /// <summary>Pages that left the screen disappear, pages that came appear (what Android's page
        /// renderers do when attached and detached).</summary>
        internal static void UpdatePages()
        {
            for (var round = 0; round < 10; round++)
            {
                var pages = ShownPages();
                if (pages.SequenceEqual(_shown))
                    return;
                foreach (var page in pages)
                    page.IsPlatformEnabled = true;
                var old = _shown;
                _shown = pages;
                foreach (var page in Enumerable.Reverse(old).Where(p => !pages.Contains(p)))
                    page.SendDisappearing();
                foreach (var page in pages.Where(p => !old.Contains(p)))
                    page.SendAppearing();
            }
        }

        /// <summary>Prints the screen when it differs from the last print.</summary>
        internal static void Refresh()
        {
            UpdatePages();
            var page = TopPage;
            var lines = new List<string>();
            if (page != null)
            {
                lines.Add("=== " + page.GetType().Name);
                lines.AddRange(Items(page).Select(i => i.Line));
            }
            lines.AddRange(Dialog.Open.Select(d => d.Line));
            var text = string.Join(Environment.NewLine, lines);
            if (text == Last)
                return;
            Last = text;
            if (text.Length > 0)
                Print(text);
        }

        internal static List<Item> Items(Page page)
        {
            var items = new List<Item>();
            string labelBefore = null;
            Walk(page, items, ref labelBefore, false);
            return items;
        }

        static void Walk(Element element, List<Item> items, ref string labelBefore, bool tappable)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            tappable |= IsTappable(element);
            var item = Describe(element, tappable);
            if (item != null)
            {
                item.LabelBefore = labelBefore;
                items.Add(item);
                if (item.Kind == "label")
                    labelBefore = item.Text;
                return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Walk(child, items, ref labelBefore, tappable);
        }

        static Item Describe(Element element, bool tappable)
        {
            string Mark(bool? on) => on == true ? "[x]" : "[ ]";
            string Disabled() => element is VisualElement v && !v.IsEnabled ? " (disabled)" : string.Empty;
            var item = new Item { Element = element };
            switch (element)
            {
                case Label label:
                    item.Kind = "label";
                    item.Text = OneLine(label.Text ?? label.FormattedText?.ToString());
                    if (item.Text.Trim().Length == 0)
                        return null;
                    item.Line = "label: " + item.Text;
                    return item;
                case Button button:
                    item.Kind = "button";
                    item.Text = OneLine(string.IsNullOrEmpty(button.Text) ? ImageName(button.ImageSource) : button.Text);
                    item.Line = "button: " + item.Text + Disabled();
                    return item;
                case ImageButton imageButton:
                    item.Kind = "button";
                    item.Text = ImageName(imageButton.Source);
                    item.Line = "button: " + item.Text + Disabled();
                    return item;
                case InputView input when input is Entry || input is Editor:
                    item.Kind = "entry";
                    item.Text = input.Placeholder;
                    var value = input.Text ?? string.Empty;
                    // A password that is not empty always shows as four stars, whatever its
                    // length, where Android's password field shows one dot per character.
                    if (input is Entry entry && entry.IsPassword && value.Length > 0)
                        value = "****";
                    item.Line = $"entry: {OneLine(input.Placeholder)} = {OneLine(value)}{Disabled()}";
                    return item;
                case CheckBox checkBox:
                    item.Kind = "check";
                    item.Text = NearestLabel(checkBox);
                    item.Line = $"check: {Mark(checkBox.IsChecked)} {item.Text}{Disabled()}";
                    return item;
                case Switch toggle:
                    item.Kind = "switch";
                    item.Text = NearestLabel(toggle);
                    item.Line = $"switch: {Mark(toggle.IsToggled)} {item.Text}{Disabled()}";
                    return item;
                // An image is listed only when it lies inside something tappable; other images
                // leave no line on the screen, unlike a real display.
                case Image image when tappable:
                    item.Kind = "image";
                    item.Text = ImageName(image.Source);
                    item.Line = "image: " + item.Text;
                    return item;
            }
            if (IsSfCheckBox(element))
            {
                item.Kind = "check";
                item.Text = OneLine(element.GetType().GetProperty("Text")?.GetValue(element) as string);
                item.Line = $"check: {Mark(element.GetType().GetProperty("IsChecked")?.GetValue(element) as bool?)} {item.Text}{Disabled()}";
                return item;
            }
            if (HasType(element, "SfPdfViewer") && element.GetType().GetProperty("PageCount") is PropertyInfo pages)
            {
                item.Kind = "pdf";
                // A PDF viewer shows only its page count, none of the document's content.
                item.Line = $"pdf: {pages.GetValue(element)} pages";
                return item;
            }
            return null;
        }

        static bool HasType(object value, string name)
        {
            for (var type = value.GetType(); type != null; type = type.BaseType)
                if (type.Name == name)
                    return true;
            return false;
        }

        internal static bool IsSfCheckBox(Element element) => HasType(element, "SfCheckBox");

        internal static bool IsTappable(Element element) => element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        static string ImageName(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file: return file.File;
                case UriImageSource uri: return uri.Uri?.Segments.LastOrDefault();
                default: return null;
            }
        }

        /// <summary>The text of the label nearest to a check box or switch among its siblings, then
        /// among its parent's siblings.</summary>
        static string NearestLabel(Element element)
        {
            for (var child = element; child.Parent != null && !(child is Page); child = child.Parent)
            {
                var siblings = ((IElementController)child.Parent).LogicalChildren;
                var index = siblings.IndexOf(child);
                for (var distance = 1; distance < siblings.Count; distance++)
                    foreach (var sibling in new[] { index + distance, index - distance })
                        if (sibling >= 0 && sibling < siblings.Count && siblings[sibling] is Label label && !string.IsNullOrWhiteSpace(label.Text) && label.IsVisible)
                            return OneLine(label.Text);
            }
            return string.Empty;
        }

        internal static bool Matches(string shown, string wanted) =>
            shown != null && string.Equals(shown.Trim(), wanted.Trim(), StringComparison.OrdinalIgnoreCase);

        /// <summary>Names a tap may use for an element: its text, image, AutomationId or ClassId.</summary>
        static IEnumerable<string> Names(Element element)
        {
            yield return element.AutomationId;
            yield return element.ClassId;
            if (element is Label label)
                yield return OneLine(label.Text ?? label.FormattedText?.ToString());
            if (element is Button button)
                yield return button.Text;
            var file = ImageName((element as Image)?.Source ?? (element as ImageButton)?.Source ?? (element as Button)?.ImageSource);
            if (file != null)
            {
                yield return file;
                yield return System.IO.Path.GetFileNameWithoutExtension(file);
            }
        }

        /// <summary>The button showing TEXT, or the nearest element with a tap gesture around
        /// something that shows TEXT (or is named TEXT).</summary>
        internal static Element FindTapTarget(Element element, string text, View tappable = null)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return null;
            if (IsTappable(element))
                tappable = (View)element;
            var named = Names(element).Any(n => Matches(n, text));
            if (named && (element is Button || element is ImageButton))
                return element;
            if (named && tappable != null)
                return tappable;
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                if (!Covered(child) && FindTapTarget(child, text, tappable) is Element found)
                    return found;
            return null;
        }

        /// <summary>A grid child that a later visible scroll view lies over entirely, as the check-in popup over the
        /// station page: the scroll view takes the touch.</summary>
        static bool Covered(Element child) => child.Parent is Grid grid && child is View v
            && grid.Children.SkipWhile(c => c != v).Skip(1).Any(c => c is ScrollView && c.IsVisible && !c.InputTransparent
                && Grid.GetRow(c) <= Grid.GetRow(v) && Grid.GetRow(v) + Grid.GetRowSpan(v) <= Grid.GetRow(c) + Grid.GetRowSpan(c)
                && Grid.GetColumn(c) <= Grid.GetColumn(v) && Grid.GetColumn(v) + Grid.GetColumnSpan(v) <= Grid.GetColumn(c) + Grid.GetColumnSpan(c));
    }
}
