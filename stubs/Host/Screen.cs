// Stands in for the phone's Xamarin.Forms platform: draws the shown page as text, one visible element a
// line, and keeps what a user could touch there (buttons, tappable images, fields, list rows, the carousel).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using PanCardView;
using Xamarin.Forms;

namespace Host
{
    // Something a tap reaches, known by its text, x:Name or image file.
    public sealed record Target(string[] Keys, VisualElement Element, Action Tap)
    {
        public bool Matches(string key) => Keys.Any(k => !string.IsNullOrWhiteSpace(k) && string.Equals(k.Trim(), key.Trim(), StringComparison.OrdinalIgnoreCase));
    }

    public sealed record Row(Action Tap, List<Target> Targets);

    public sealed class Screen
    {
        public readonly List<string> Lines = new List<string>();
        public readonly List<Target> Targets = new List<Target>();
        public readonly List<(string Name, InputView Input)> Inputs = new List<(string, InputView)>();
        public readonly List<(string Name, DatePicker Picker)> Dates = new List<(string, DatePicker)>();
        public readonly List<Row> Rows = new List<Row>();
        public readonly List<CardsView> Carousels = new List<CardsView>();   // in the order drawn: the last is the lower one
        List<string> lines;
        List<Target> targets;

        // The page's title, its title bar, then its content.
        public Screen(Page page, View titleView)
        {
            (lines, targets) = (Lines, Targets);
            Add(page.Title);
            if (titleView != null)
                Walk(titleView);
            if (page is ContentPage content && content.Content != null)
                Walk(content.Content);
        }

        public override string ToString() => string.Join("\n", Lines) + "\n";

        void Add(string line)
        {
            if (!string.IsNullOrWhiteSpace(line))
                lines.Add(line);
        }

        static string Text(Label label) => label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;

        // The image file a source names: a file's name, or the last part of a web address.
        static string File(ImageSource source) => source switch
        {
            FileImageSource f => f.File,
            UriImageSource u when u.Uri != null => Path.GetFileName(u.Uri.AbsolutePath),
            null => null,
            _ => "image",
        };

        static TapGestureRecognizer TapOf(Element e) => (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();

        // A layout's children in the order they are drawn: a Grid's by row, then column.
        static IEnumerable<Element> Children(Element e)
        {
            var children = ((IElementController)e).LogicalChildren;
            return e is Grid ? children.OrderBy(c => Grid.GetRow((BindableObject)c)).ThenBy(c => Grid.GetColumn((BindableObject)c)) : children;
        }

        void Walk(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            var tap = TapOf(element);
            if (tap != null && !(element is Image))    // a tappable layout or label: by name, its own or its children's images and texts
                targets.Add(new Target(new[] { element }.Concat(Children(element)).Select(p => p is Image i ? File(i.Source) : p is Label l ? Text(l) : null)
                    .Append(element.StyleId).ToArray(), (View)element, () => tap.SendTapped((View)element)));
            switch (element)
            {
                case Label label:
                    Add(Text(label));
                    break;
                case InputView input when input is Entry || input is Editor || input is SearchBar:
                    string placeholder = (input as Entry)?.Placeholder ?? (input as Editor)?.Placeholder ?? (input as SearchBar)?.Placeholder;
                    Inputs.Add((input.StyleId ?? placeholder, input));    // a field without x:Name goes by its placeholder
                    Add($"[{input.StyleId ?? placeholder}: {(string.IsNullOrEmpty(input.Text) ? placeholder : input.Text)}]");
                    break;
                case DatePicker picker:
                    Dates.Add((picker.StyleId, picker));
                    Add($"[{picker.StyleId}: {picker.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)}]");
                    break;
                case Button button:
                    targets.Add(new Target(new[] { button.Text, button.StyleId }, button, ((IButtonController)button).SendClicked));
                    Add($"<{button.Text?.Trim()}>");
                    break;
                case ImageButton imageButton:
                    targets.Add(new Target(new[] { File(imageButton.Source), imageButton.StyleId }, imageButton, ((IButtonController)imageButton).SendClicked));
                    Add($"({File(imageButton.Source)})");
                    break;
                case Image image:
                    // Shown when a tap reaches it (its own recognizer, or its direct parent's: that parent is the target),
                    // or its direct parent takes another gesture (the zoom page's pinch, pan and swipe).
                    if (tap != null)
                        targets.Add(new Target(new[] { File(image.Source), image.StyleId }, image, () => tap.SendTapped(image)));
                    if (tap != null || (image.Parent as View)?.GestureRecognizers.Count > 0)
                        Add($"({File(image.Source)})");
                    break;
                case ListView list:
                    WalkList(list);
                    break;
                case CardsView cards:
                    Carousels.Add(cards);
                    if (cards.CurrentView != null)
                    {
                        Walk(cards.CurrentView);
                        Add($"{cards.SelectedIndex + 1}/{cards.ItemsCount}");
                    }
                    break;
                case TableView table:
                    foreach (var section in table.Root)
                    {
                        Add(section.Title);
                        foreach (var cell in section)
                            WalkCell(cell);
                    }
                    break;
                default:
                    foreach (var child in Children(element))
                        Walk(child);
                    break;
            }
        }

        void WalkCell(Cell cell)
        {
            switch (cell)
            {
                case ViewCell vc when vc.View != null:
                    Walk(vc.View);
                    break;
                case TextCell tc:
                    Add(tc.Text);
                    Add(tc.Detail);
                    break;
                case EntryCell ec:
                    Add($"[{ec.Label}: {(string.IsNullOrEmpty(ec.Text) ? ec.Placeholder : ec.Text)}]");
                    break;
                case SwitchCell sc:
                    Add($"{sc.Text}: {(sc.On ? "on" : "off")}");
                    break;
            }
        }

        // Each row made from the list's template with its item as context, numbered from 1 across the page;
        // group headings unnumbered.
        void WalkList(ListView list)
        {
            var controller = (IListViewController)list;
            if (controller.HeaderElement != null)
                Walk(controller.HeaderElement);
            var items = (ITemplatedItemsList<Cell>)list.TemplatedItems;
            for (int g = 0; list.IsGroupingEnabled && g < items.Count; g++)
            {
                var group = items.GetGroup(g);
                string heading = group.HeaderContent != null ? string.Join(" | ", Collect(() => WalkCell(group.HeaderContent)).Lines)
                    : list.GetDisplayTextFromGroup(group.BindingContext);
                Add(string.IsNullOrWhiteSpace(heading) ? null : $"-- {heading} --");
                for (int i = 0; i < group.Count; i++)
                    AddRow(list, g, i, group[i]);
            }
            for (int i = 0; !list.IsGroupingEnabled && i < items.Count; i++)
                AddRow(list, -1, i, items[i]);
            if (controller.FooterElement != null)
                Walk(controller.FooterElement);
        }

        void AddRow(ListView list, int group, int index, Cell cell)
        {
            var (rowLines, rowTargets) = Collect(() => WalkCell(cell));
            Rows.Add(new Row(group < 0 ? () => list.NotifyRowTapped(index, cell) : () => list.NotifyRowTapped(group, index, cell), rowTargets));
            Add($"{Rows.Count}. {string.Join(" | ", rowLines)}");
        }

        // What a part of the screen draws and holds, kept apart from the rest.
        (List<string> Lines, List<Target> Targets) Collect(Action draw)
        {
            var saved = (lines, targets);
            var part = (new List<string>(), new List<Target>());
            (lines, targets) = part;
            try { draw(); }
            finally { (lines, targets) = saved; }
            return part;
        }
    }
}
