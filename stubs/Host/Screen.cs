// Stand-in for the phone's screen: realizes the visible element tree of a page (CollectionView
// items from their templates, a CarouselView's current item), prints it as text, one line per
// element that shows something, and finds the element a command names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using FFImageLoading.Forms;
using SydaBex.Controls.FormsVideoLibrary;
using Xamarin.Forms;

namespace SydaBex.Host
{
    public class Screen
    {
        /// <summary>
        /// The items shown of a long list.
        /// </summary>
        const int ItemsShown = 30;

        class Realized
        {
            public IEnumerable Source;
            public Dictionary<object, View> Views = new Dictionary<object, View>();
        }

        readonly ConditionalWeakTable<ItemsView, Realized> realized = new ConditionalWeakTable<ItemsView, Realized>();

        /// <summary>
        /// Each visible element of the page, with the elements above it.
        /// </summary>
        public List<(Element Element, Element[] Ancestors)> Walk(Page page)
        {
            var found = new List<(Element, Element[])>();
            Visit(page, new List<Element>(), found);
            return found;
        }

        void Visit(Element element, List<Element> ancestors, List<(Element, Element[])> found)
        {
            // Hidden, or moved out of its place (as a menu slid off the screen).
            if (element is VisualElement visual && (!visual.IsVisible || (visual.HeightRequest > 0 && Math.Abs(visual.TranslationY) > visual.HeightRequest)))
                return;
            found.Add((element, ancestors.ToArray()));
            ancestors.Add(element);
            foreach (var child in Children(element))
                Visit(child, ancestors, found);
            ancestors.RemoveAt(ancestors.Count - 1);
        }

        IEnumerable<Element> Children(Element element)
        {
            if (element is CarouselView carousel)
                return carousel.CurrentItem == null ? Enumerable.Empty<Element>() : new[] { Realize(carousel, carousel.CurrentItem) };
            if (element is ItemsView items)
            {
                var source = items.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                if (source.Count == 0)
                    return EmptyView(items);
                // IsGrouped is ignored: each group becomes one item made from ItemTemplate, where
                // a real CollectionView shows group headers and the items of each group.
                return source.Take(ItemsShown).Select(item => Realize(items, item));
            }
            return ((IElementController)element).LogicalChildren;
        }

        IEnumerable<Element> EmptyView(ItemsView items)
        {
            if (items.EmptyView is View view)
            {
                view.BindingContext = items.BindingContext;
                return new[] { view };
            }
            if (items.EmptyView is string text)
                return new[] { new Label { Text = text } };
            return Enumerable.Empty<Element>();
        }

        /// <summary>
        /// The view of one item, made from the item template once per items source.
        /// </summary>
        View Realize(ItemsView items, object item)
        {
            var state = realized.GetOrCreateValue(items);
            if (!ReferenceEquals(state.Source, items.ItemsSource))
            {
                state.Source = items.ItemsSource;
                state.Views.Clear();
            }
            if (!state.Views.TryGetValue(item, out var view))
            {
                var template = items.ItemTemplate;
                if (template is DataTemplateSelector selector)
                    template = selector.SelectTemplate(item, items);
                view = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                view.BindingContext = item;
                view.Parent = items;
                // Views are keyed by the item itself, so equal items in one source share one view
                // and appear as the same element, unlike a real list with one view per position.
                state.Views[item] = view;
            }
            return view;
        }

        public static string Name(Element element) => element.StyleId;

        public static string Text(Element element)
        {
            switch (element)
            {
                case Label label:
                    return label.FormattedText?.ToString() ?? label.Text;
                case Button button:
                    return button.Text;
                case Entry entry:
                    return entry.Text;
                default:
                    return null;
            }
        }

        public static string Source(Element element)
        {
            switch (element)
            {
                case Image image:
                    return Describe(image.Source);
                case ImageButton button:
                    return Describe(button.Source);
                case CachedImage cached:
                    return Describe(cached.Source);
                default:
                    return null;
            }
        }

        static string Describe(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                default:
                    return null;
            }
        }

        static string Line(Element element)
        {
            var parts = new List<string>();
            var name = Name(element);
            if (name != null)
                parts.Add("#" + name);
            var text = Text(element);
            if (text != null)
                parts.Add($"\"{text}\"");
            if (element is Entry entry && entry.Placeholder != null)
                parts.Add($"placeholder \"{entry.Placeholder}\"");
            var source = Source(element);
            if (source != null)
                parts.Add($"[{source}]");
            switch (element)
            {
                case VideoPlayer player:
                    parts.Add($"{player.Status} {player.Position:mm\\:ss}/{player.Duration:mm\\:ss}");
                    break;
                case ActivityIndicator indicator:
                    parts.Add(indicator.IsRunning ? "running" : "stopped");
                    break;
                case ItemsView items:
                    parts.Add($"({items.ItemsSource?.Cast<object>().Count() ?? 0} items)");
                    break;
                case VisualElement visual when !visual.IsEnabled:
                    parts.Add("(disabled)");
                    break;
            }
            if (parts.Count == 0 && !(element is Page) && !(element is Button))
                return null;
            return element.GetType().Name + (parts.Count > 0 ? " " + string.Join(" ", parts) : "");
        }

        public string Print(Page page)
        {
            var text = new StringBuilder();
            text.AppendLine($"== {page.GetType().Name} ==");
            var shown = new HashSet<Element>();
            foreach (var (element, ancestors) in Walk(page).Skip(1))
            {
                var line = Line(element);
                if (line == null)
                    continue;
                text.Append(' ', 2 * (ancestors.Count(shown.Contains) + 1)).AppendLine(line);
                shown.Add(element);
            }
            return text.ToString();
        }

        /// <summary>
        /// The first visible element with that x:Name, else that text, else that image source.
        /// </summary>
        public (Element Element, Element[] Ancestors) Find(Page page, string target)
        {
            var all = Walk(page);
            foreach (var matches in new Func<Element, bool>[]
            {
                e => Name(e) == target,
                e => Text(e) == target,
                e => Source(e) == target
            })
            {
                var hit = all.FirstOrDefault(e => matches(e.Element));
                if (hit.Element != null)
                    return (hit.Element, hit.Ancestors);
            }
            return (null, null);
        }
    }
}
