// Stand-in for the phone's screen: reads what the current Xamarin.Forms page shows as lines of text,
// and what a touch on each line would do. Call it on the main looper only.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Android.StandIn;
using CarouselView.FormsPlugin.Abstractions;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace TorteTra.DeviceConsole
{
    /// <summary>
    /// One line of the screen. keys are the texts a tap matches; tap is null when touching it does
    /// nothing. An inline line is printed on the same line as the one before it.
    /// </summary>
    internal class ScreenLine
    {
        public string text;
        public List<string> keys = new List<string>();
        public Action tap;
        public bool inline;
    }

    internal class ScreenReader
    {
        /// <summary>The banner views made from a carousel's template, one per banner item.</summary>
        private static ConditionalWeakTable<CarouselViewControl, Dictionary<object, View>> bannerViews =
            new ConditionalWeakTable<CarouselViewControl, Dictionary<object, View>>();

        public List<ScreenLine> lines = new List<ScreenLine>();

        /// <summary>The list views on screen, in visual order.</summary>
        public List<ListView> listViews = new List<ListView>();

        public FlyoutPage drawerPage;

        public static ScreenReader read()
        {
            var reader = new ScreenReader();
            reader.readPhone();
            return reader;
        }

        public string text()
        {
            var lineTexts = new List<string>();
            foreach (ScreenLine line in lines)
            {
                if (line.inline && lineTexts.Count > 0)
                {
                    lineTexts[lineTexts.Count - 1] += " " + line.text;
                }
                else
                {
                    lineTexts.Add(line.text);
                }
            }
            return string.Join("\n", lineTexts);
        }

        private void readPhone()
        {
            if (Phone.CurrentActivity == null)
            {
                add("(app closed)");
                return;
            }
            Application app = Phone.CurrentApplication;
            if (app == null || app.MainPage == null)
            {
                add("(" + Phone.CurrentActivity.GetType().Name + ")");
            }
            else
            {
                Page page = app.MainPage;
                IReadOnlyList<Page> modals = page.Navigation.ModalStack;
                if (modals.Count > 0)
                {
                    page = modals[modals.Count - 1];
                }
                readPage(page);
            }
            string progress = Phone.ProgressDialogMessage;
            if (progress != null)
            {
                add("[progress: " + progress + "]");
            }
        }

        /// <summary>The drawer, when open, covers the detail and comes first.</summary>
        private void readPage(Page page)
        {
            if (page is FlyoutPage flyoutPage)
            {
                drawerPage = drawerPage ?? flyoutPage;
                if (flyoutPage.IsPresented && flyoutPage.Flyout != null)
                {
                    add("[drawer]");
                    readPage(flyoutPage.Flyout);
                    add("[/drawer]");
                }
                if (flyoutPage.Detail != null)
                {
                    readPage(flyoutPage.Detail);
                }
                return;
            }
            if (page is NavigationPage navigationPage)
            {
                if (navigationPage.CurrentPage != null)
                {
                    readPage(navigationPage.CurrentPage);
                }
                return;
            }
            if (page is MultiPage<Page> multiPage)
            {
                if (multiPage.CurrentPage != null)
                {
                    readPage(multiPage.CurrentPage);
                }
                return;
            }
            if (!string.IsNullOrWhiteSpace(page.Title))
            {
                add("== " + page.Title.Trim() + " ==");
            }
            var first = true;
            foreach (ToolbarItem item in page.ToolbarItems)
            {
                var menuItem = item;
                var line = add("[" + (item.Text ?? "").Trim() + "]", item.Text,
                    () => ((IMenuItemController)menuItem).Activate());
                line.inline = !first;
                first = false;
            }
            if (page is ContentPage contentPage && contentPage.Content != null)
            {
                readElement(contentPage.Content, null);
            }
        }

        private void readElement(Element element, Action tap)
        {
            if (element == null)
            {
                return;
            }
            // Only IsVisible is checked here, so a view with Opacity 0, a zero size or a position
            // scrolled out of view still gives lines, whereas the phone draws nothing for it.
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            if (element is View view)
            {
                TapGestureRecognizer gesture = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (gesture != null)
                {
                    tap = () => gesture.SendTapped(view);
                }
            }

            switch (element)
            {
                case Label label:
                    readLabel(label, tap);
                    break;
                case Button button:
                    add("(" + (button.Text ?? "").Trim() + ")", button.Text, () =>
                    {
                        if (button.IsEnabled)
                        {
                            ((IButtonController)button).SendClicked();
                        }
                    });
                    break;
                case Switch toggle:
                    string name = switchName(toggle);
                    add(name + (toggle.IsToggled ? " [on]" : " [off]"), name,
                        () => toggle.IsToggled = !toggle.IsToggled);
                    break;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                    {
                        add("(loading…)");
                    }
                    break;
                // On the phone every visible image is drawn, but this reader adds a line only for
                // the logo file source and gives no line for any other image.
                case CachedImage image:
                    object source = image.Source;
                    string file = source is FileImageSource fileSource ? fileSource.File : source as string;
                    if (file == "dalnotor_logo_aastha_main")
                    {
                        add("[logo]");
                    }
                    break;
                case ListView listView:
                    readList(listView);
                    break;
                case CarouselViewControl carousel:
                    readCarousel(carousel);
                    break;
                case ScrollView scrollView:
                    readElement(scrollView.Content, tap);
                    break;
                case ContentView contentView:
                    readElement(contentView.Content, tap);
                    break;
                case Layout layout:
                    foreach (Element child in layout.Children.ToList())
                    {
                        readElement(child, tap);
                    }
                    break;
            }
        }

        private void readLabel(Label label, Action tap)
        {
            string text = label.Text ?? label.FormattedText?.ToString();
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }
            if (label is HtmlLabel)
            {
                text = htmlToText(text);
            }
            foreach (string part in text.Split('\n'))
            {
                if (part.Trim().Length > 0)
                {
                    ScreenLine line = add(part.Trim(), label.Text, tap);
                    line.keys.Add(part);
                }
            }
        }

        /// <summary>
        /// Rows are made from their cells as the list's renderer would: TemplatedItems creates each
        /// row's cell from the template with the item as binding context. The first line of a row is
        /// marked "* ", the others are indented.
        /// </summary>
        private void readList(ListView listView)
        {
            listViews.Add(listView);
            var controller = (IListViewController)listView;
            readElement(controller.HeaderElement, null);
            var items = listView.TemplatedItems;
            for (int i = 0; i < items.Count; i++)
            {
                Cell cell = items[i];
                int index = i;
                // The group index passed is always 0, so on a grouped list every tap is reported
                // against the first group, unlike the platform renderer, which passes the row's
                // own group.
                Action rowTap = () => listView.NotifyRowTapped(0, index, cell);
                int start = lines.Count;
                readCell(cell, rowTap);
                if (lines.Count == start)
                {
                    add("(row)", null, rowTap);
                }
                for (int j = start; j < lines.Count; j++)
                {
                    lines[j].text = (j == start ? "* " : "  ") + lines[j].text;
                }
            }
            readElement(controller.FooterElement, null);
        }

        private void readCell(Cell cell, Action rowTap)
        {
            switch (cell)
            {
                case ViewCell viewCell:
                    readElement(viewCell.View, rowTap);
                    break;
                case TextCell textCell:
                    if (!string.IsNullOrWhiteSpace(textCell.Text))
                    {
                        add(textCell.Text.Trim(), textCell.Text, rowTap);
                    }
                    if (!string.IsNullOrWhiteSpace(textCell.Detail))
                    {
                        add(textCell.Detail.Trim(), textCell.Detail, rowTap);
                    }
                    break;
            }
        }

        /// <summary>Only the banner at Position shows, made from the item template.</summary>
        private void readCarousel(CarouselViewControl carousel)
        {
            List<object> items = carousel.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            if (items.Count == 0 || carousel.ItemTemplate == null)
            {
                return;
            }
            // The position is clamped into range, so a Position past the end reads the last banner
            // and a negative one reads the first.
            int position = Math.Max(0, Math.Min(carousel.Position, items.Count - 1));
            object item = items[position];
            // Each banner's view is built once per item and then reused on later reads, so a
            // template change after the first read is not picked up.
            Dictionary<object, View> views = bannerViews.GetOrCreateValue(carousel);
            View view;
            if (!views.TryGetValue(item, out view))
            {
                DataTemplate template = carousel.ItemTemplate;
                if (template is DataTemplateSelector selector)
                {
                    template = selector.SelectTemplate(item, carousel);
                }
                object content = template.CreateContent();
                view = content is ViewCell viewCell ? viewCell.View : content as View;
                if (view == null)
                {
                    return;
                }
                view.BindingContext = item;
                views[item] = view;
            }
            int start = lines.Count;
            readElement(view, null);
            string mark = "banner " + (position + 1) + "/" + items.Count;
            if (lines.Count == start)
            {
                add("<" + mark + ">");
            }
            else
            {
                lines[start].text = "<" + mark + "> " + lines[start].text;
            }
        }

        /// <summary>A switch is named by the first label before it in its row.</summary>
        private static string switchName(Switch toggle)
        {
            Element child = toggle;
            Element parent = toggle.Parent;
            for (int level = 0; level < 4 && parent is Layout layout; level++)
            {
                foreach (Element sibling in layout.Children)
                {
                    if (sibling == child)
                    {
                        break;
                    }
                    Label label = firstLabel(sibling);
                    if (label != null)
                    {
                        return label.Text.Trim();
                    }
                }
                child = parent;
                parent = parent.Parent;
            }
            return "switch";
        }

        private static Label firstLabel(Element element)
        {
            if (element is Label label && !string.IsNullOrWhiteSpace(label.Text))
            {
                return label;
            }
            if (element is Layout layout)
            {
                foreach (Element child in layout.Children)
                {
                    Label found = firstLabel(child);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            if (element is ContentView contentView)
            {
                return firstLabel(contentView.Content);
            }
            return null;
        }

        /// <summary>What an HTML label shows: line breaks kept, tags dropped, entities decoded.</summary>
        public static string htmlToText(string html)
        {
            string text = Regex.Replace(html, @"<\s*br\s*/?\s*>|<\s*/\s*p\s*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<[^>]*>", "");
            text = WebUtility.HtmlDecode(text).Replace('\u00a0', ' ');
            var result = new List<string>();
            foreach (string line in text.Split('\n'))
            {
                string trimmed = Regex.Replace(line, @"[ \t\r]+", " ").Trim();
                if (trimmed.Length > 0)
                {
                    result.Add(trimmed);
                }
            }
            return string.Join("\n", result);
        }

        private ScreenLine add(string text, string key = null, Action tap = null)
        {
            var line = new ScreenLine { text = text, tap = tap };
            if (key != null)
            {
                line.keys.Add(key);
            }
            lines.Add(line);
            return line;
        }
    }
}
