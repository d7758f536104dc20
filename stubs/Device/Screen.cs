// Stands in for the device's screen and touch: reads the MAUI element tree of the window (and the modal on top) into
// numbered text lines, and carries out taps, typing, picking and the back button on the elements those lines show.
// It runs on the UI thread (the Device program calls it through the UI loop).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using AndroidStandIn;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace DeviceStandIn
{
    /// <summary>One numbered line: what it shows and the element it acts on.</summary>
    public sealed class ScreenLine
    {
        public int Depth;
        public string Text;
        public Element Element;
        /// <summary>For a row of a CollectionView or ListView: its item, its position and the list.</summary>
        public object RowItem;
        public int RowIndex = -1;
        public Element RowList;
        public Cell RowCell;
    }

    public sealed class Screen
    {
        /// <summary>
        /// Dates and numbers are shown and parsed in en-GB whatever the current culture is, unlike
        /// a device, whose pickers and sliders follow the device's own locale; so a date given to
        /// Pick is read day first, as the "dd/mm/yyyy" hints say.
        /// </summary>
        static readonly CultureInfo UiCulture = new CultureInfo("en-GB");
        readonly ConditionalWeakTable<Element, Dictionary<object, View>> rowViews = new ConditionalWeakTable<Element, Dictionary<object, View>>();
        List<ScreenLine> lines = new List<ScreenLine>();
        HashSet<Element> rendered = new HashSet<Element>();
        readonly Func<Window> window;

        public Screen(Func<Window> window)
        {
            this.window = window;
        }

        public IReadOnlyList<ScreenLine> Lines => lines;

        /// <summary>The page the user sees: the top modal, or the window's page.</summary>
        public Page TopPage
        {
            get
            {
                var w = window();
                if (w == null)
                    return null;
                var modals = w.Navigation.ModalStack;
                return modals.Count > 0 ? modals[modals.Count - 1] : w.Page;
            }
        }

        // ---------------------------------------------------------------- reading the screen

        public string Render()
        {
            lines = new List<ScreenLine>();
            rendered = new HashSet<Element>();
            var sb = new StringBuilder();
            var w = window();
            if (w == null || w.Page == null)
                return "== (no window yet) ==\n";
            var top = TopPage;
            var modals = w.Navigation.ModalStack;
            var header = "== " + PageName(top);
            if (modals.Count > 0)
                header += " (modal over " + PageName(modals.Count > 1 ? modals[modals.Count - 2] : w.Page) + ")";
            sb.Append(header).Append(" ==\n");
            Walk(top, 0);
            if (lines.Count == 0)
                sb.Append("   (nothing to show)\n");
            for (int i = 0; i < lines.Count; i++)
                sb.Append($"{i + 1,3} {new string(' ', lines[i].Depth * 2)}{lines[i].Text}\n");
            return sb.ToString();
        }

        static string PageName(Page page)
        {
            if (page == null)
                return "(none)";
            var name = page.GetType().Name;
            return string.IsNullOrEmpty(page.Title) || page.Title == name ? name : $"{name} \"{page.Title}\"";
        }

        ScreenLine Add(int depth, string text, Element element)
        {
            var line = new ScreenLine { Depth = depth, Text = text, Element = element };
            lines.Add(line);
            return line;
        }

        static bool Shown(Element e) => !(e is VisualElement ve) || ve.IsVisible;

        void Walk(Element e, int depth)
        {
            if (e == null || !Shown(e) || !rendered.Add(e))
                return;
            switch (e)
            {
                case Page page when page is ContentPage cp:
                    Walk(cp.Content, depth);
                    return;
                case Label label:
                    var text = LabelText(label);
                    if (HasTap(label))
                        Add(depth, "Tap: " + (string.IsNullOrWhiteSpace(text) ? "(label)" : text), label);
                    else if (!string.IsNullOrWhiteSpace(text))
                        Add(depth, text, label);
                    return;
                case Button button:
                    Add(depth, "Button: " + (string.IsNullOrEmpty(button.Text) ? SourceName(button.ImageSource) : button.Text) + Disabled(button), button);
                    return;
                case ImageButton imageButton:
                    Add(depth, "ImageButton: " + SourceName(imageButton.Source) + Disabled(imageButton), imageButton);
                    return;
                case RadioButton radio:
                    Add(depth, (radio.IsChecked ? "(o) " : "( ) ") + (radio.Content?.ToString() ?? radio.Value?.ToString()) + Disabled(radio), radio);
                    return;
                case Entry entry:
                    Add(depth, $"Entry{Hint(entry.Placeholder)}: {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}{ReadOnly(entry)}{Disabled(entry)}", entry);
                    return;
                case Editor editor:
                    Add(depth, $"Editor{Hint(editor.Placeholder)}: {editor.Text?.Replace("\r", "").Replace("\n", " / ")}{ReadOnly(editor)}{Disabled(editor)}", editor);
                    return;
                case SearchBar search:
                    Add(depth, $"SearchBar{Hint(search.Placeholder)}: {search.Text}{Disabled(search)}", search);
                    return;
                case Picker picker:
                    var choices = PickerChoices(picker);
                    var chosen = picker.SelectedIndex >= 0 && picker.SelectedIndex < choices.Count ? choices[picker.SelectedIndex] : "(none)";
                    Add(depth, $"Picker{Hint(picker.Title)}: {chosen}  [choices: {string.Join(" | ", choices)}]{Disabled(picker)}", picker);
                    return;
                case DatePicker datePicker:
                    Add(depth, $"DatePicker: {(datePicker.Date.HasValue ? datePicker.Date.Value.ToString(string.IsNullOrEmpty(datePicker.Format) ? "d" : datePicker.Format, UiCulture) : "(none)")}{Disabled(datePicker)}", datePicker);
                    return;
                case TimePicker timePicker:
                    // The time is shown as hh:mm whatever the picker's Format is, unlike MAUI's
                    // TimePicker, which displays its time by its Format property.
                    Add(depth, $"TimePicker: {(timePicker.Time.HasValue ? timePicker.Time.Value.ToString(@"hh\:mm") : "(none)")}{Disabled(timePicker)}", timePicker);
                    return;
                case Switch sw:
                    Add(depth, "Switch: " + (sw.IsToggled ? "on" : "off") + Disabled(sw), sw);
                    return;
                case CheckBox box:
                    Add(depth, (box.IsChecked ? "[x]" : "[ ]") + " CheckBox" + Disabled(box), box);
                    return;
                case Slider slider:
                    Add(depth, $"Slider: {slider.Value.ToString(UiCulture)} ({slider.Minimum.ToString(UiCulture)}..{slider.Maximum.ToString(UiCulture)}){Disabled(slider)}", slider);
                    return;
                case Stepper stepper:
                    Add(depth, $"Stepper: {stepper.Value.ToString(UiCulture)}{Disabled(stepper)}", stepper);
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                        Add(depth, "(busy…)", busy);
                    return;
                case ProgressBar progress:
                    Add(depth, $"Progress: {progress.Progress * 100:0}%", progress);
                    return;
                case WebView web:
                    Add(depth, "WebView: " + (web.Source is UrlWebViewSource u ? u.Url : web.Source is HtmlWebViewSource h ? $"(html, {h.Html?.Length ?? 0} chars)" : "(empty)"), web);
                    return;
                case Image image:
                    if (HasTap(image))
                        Add(depth, "Tap: image " + SourceName(image.Source), image);
                    return;
                case ListView listView:
                    WalkListView(listView, depth);
                    return;
                case ItemsView itemsView:
                    WalkItemsView(itemsView, depth);
                    return;
            }
            if (HasTap(e))
            {
                if (HasInteractiveDescendant(e))
                {
                    // A tap on the background of an area that holds controls of its own (such as tap-to-hide-the-keyboard).
                    Add(depth, "Tap: (background of " + e.GetType().Name + ")", e);
                    foreach (var child in Tree.Children(e))
                        Walk(child, depth);
                    return;
                }
                var texts = new List<string>();
                CollectTexts(e, texts);
                Add(depth, "Tap: " + (texts.Count == 0 ? "(" + e.GetType().Name + ")" : string.Join(" | ", texts)), e);
                return;
            }
            foreach (var child in Tree.Children(e))
                Walk(child, depth);
        }

        /// <summary>Inside a tap area or a row: the controls a user can still reach on their own (the texts are in the area's line).</summary>
        void WalkInteractive(Element e, int depth)
        {
            foreach (var child in Tree.Children(e))
            {
                if (!Shown(child))
                    continue;
                if (IsInteractive(child))
                    Walk(child, depth);
                else if (!(child is Label))
                    WalkInteractive(child, depth);
            }
        }

        static bool HasInteractiveDescendant(Element e) =>
            Tree.Children(e).Any(c => Shown(c) && (IsInteractive(c) || HasInteractiveDescendant(c)));

        static bool IsInteractive(Element e) =>
            e is Button || e is ImageButton || e is InputView || e is SearchBar || e is Picker || e is DatePicker || e is TimePicker ||
            e is Switch || e is CheckBox || e is RadioButton || e is Slider || e is Stepper || e is ItemsView || e is ListView || HasTap(e);

        /// <summary>The texts under a tap area or row that are not reachable on their own.</summary>
        static void CollectTexts(Element e, List<string> texts)
        {
            foreach (var child in Tree.Children(e))
            {
                if (!Shown(child) || IsInteractive(child))
                    continue;
                if (child is Label l)
                {
                    var t = LabelText(l);
                    if (!string.IsNullOrWhiteSpace(t))
                        texts.Add(t);
                }
                else if (child is Image image)
                    texts.Add("[" + SourceName(image.Source) + "]");
                else
                    CollectTexts(child, texts);
            }
        }

        void WalkItemsView(ItemsView view, int depth)
        {
            var items = (view.ItemsSource ?? Array.Empty<object>()).Cast<object>().ToList();
            var structured = view as StructuredItemsView;
            var grouped = view as GroupableItemsView;
            if (structured?.Header != null)
                WalkLoose(structured.Header, structured.HeaderTemplate, view, depth);
            var cache = rowViews.GetOrCreateValue(view);
            var live = new HashSet<object>();
            int index = 0;
            IEnumerable<(object item, bool isGroup)> rows = grouped != null && grouped.IsGrouped
                ? items.SelectMany(g => new[] { (g, true) }.Concat(((g as IEnumerable) ?? Array.Empty<object>()).Cast<object>().Select(i => (i, false))))
                : items.Select(i => (i, false));
            foreach (var (item, isGroup) in rows)
            {
                if (isGroup)
                {
                    var header = grouped.GroupHeaderTemplate != null ? RowView(view, cache, live, item, grouped.GroupHeaderTemplate) : null;
                    if (header != null)
                        Walk(header, depth);
                    else if (!(item is IEnumerable) || item is string)
                        Add(depth, item?.ToString(), view);
                    continue;
                }
                var template = view.ItemTemplate;
                var selected = IsSelected(view, item) ? " (selected)" : "";
                if (template == null)
                {
                    AddRow(depth, $"Row: {item}{selected}", view, item, index++, null);
                    continue;
                }
                // Every item of the list gets a view built from the template here, unlike the
                // platform's CollectionView, which builds views only for the rows near the visible
                // area and recycles them as the list scrolls; so here every row's bindings and
                // handlers run, however long the list is.
                var rowView = RowView(view, cache, live, item, template);
                var texts = new List<string>();
                if (rowView is Label rl)
                    texts.Add(LabelText(rl));
                else if (rowView != null)
                    CollectTexts(rowView, texts);
                AddRow(depth, "Row: " + (texts.Count == 0 ? item?.ToString() : string.Join(" | ", texts)) + selected, view, item, index++, null);
                if (rowView != null)
                {
                    // Tapping the row taps its view too; the controls inside it get lines of their own.
                    if (IsInteractive(rowView) && !HasTap(rowView))
                        Walk(rowView, depth + 1);
                    else
                    {
                        rendered.Add(rowView);
                        WalkInteractive(rowView, depth + 1);
                    }
                }
            }
            foreach (var stale in cache.Keys.Where(k => !live.Contains(k)).ToList())
            {
                view.RemoveLogicalChild(cache[stale]);
                cache.Remove(stale);
            }
            if (items.Count == 0 && view.EmptyView != null)
                WalkLoose(view.EmptyView, view.EmptyViewTemplate, view, depth);
            if (structured?.Footer != null)
                WalkLoose(structured.Footer, structured.FooterTemplate, view, depth);
        }

        /// <summary>The view of one item, made from the template once and kept while the item stays, as the platform's list keeps its rows.</summary>
        View RowView(ItemsView view, Dictionary<object, View> cache, HashSet<object> live, object item, DataTemplate template)
        {
            var key = item ?? typeof(void);
            live.Add(key);
            if (cache.TryGetValue(key, out var existing))
                return existing;
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, view);
            var content = template?.CreateContent();
            var rowView = content as View ?? (content as ViewCell)?.View;
            if (rowView == null)
                return null;
            rowView.BindingContext = item;
            cache[key] = rowView;
            view.AddLogicalChild(rowView);
            return rowView;
        }

        void WalkLoose(object content, DataTemplate template, Element owner, int depth)
        {
            if (content is View v)
            {
                Walk(v, depth);
                return;
            }
            if (template != null && template.CreateContent() is View made)
            {
                made.BindingContext = content;
                owner.AddLogicalChild(made);
                Walk(made, depth);
                return;
            }
            Add(depth, content.ToString(), owner);
        }

        static bool IsSelected(ItemsView view, object item)
        {
            if (view is SelectableItemsView s)
            {
                if (s.SelectionMode == SelectionMode.Single)
                    return Equals(s.SelectedItem, item);
                if (s.SelectionMode == SelectionMode.Multiple)
                    return s.SelectedItems?.Contains(item) == true;
            }
            return false;
        }

        void AddRow(int depth, string text, Element list, object item, int index, Cell cell)
        {
            var line = Add(depth, text, list);
            line.RowItem = item;
            line.RowIndex = index;
            line.RowList = list;
            line.RowCell = cell;
        }

        void WalkListView(ListView listView, int depth)
        {
            if (listView.Header is View hv)
                Walk(hv, depth);
            else if (listView.Header != null)
                Add(depth, listView.Header.ToString(), listView);
            var templated = ((ITemplatedItemsView<Cell>)listView).TemplatedItems;
            if (listView.IsGroupingEnabled)
            {
                for (int g = 0; g < templated.Count; g++)
                {
                    Add(depth, "Group: " + CellText(templated[g]), listView);
                    var group = templated.GetGroup(g);
                    for (int i = 0; i < group.Count; i++)
                        AddCell(listView, group[i], g * 10000 + i, depth);
                }
            }
            else
            {
                for (int i = 0; i < templated.Count; i++)
                    AddCell(listView, templated[i], i, depth);
            }
            if (listView.Footer is View fv)
                Walk(fv, depth);
            else if (listView.Footer != null)
                Add(depth, listView.Footer.ToString(), listView);
        }

        void AddCell(ListView listView, Cell cell, int index, int depth)
        {
            var selected = listView.SelectedItem != null && Equals(listView.SelectedItem, cell.BindingContext) ? " (selected)" : "";
            AddRow(depth, "Row: " + CellText(cell) + selected + (cell.IsEnabled ? "" : " (disabled)"), listView, cell.BindingContext, index, cell);
            if (cell is ViewCell vc && vc.View != null)
                WalkInteractive(vc.View, depth + 1);
        }

        static string CellText(Cell cell)
        {
            switch (cell)
            {
                case TextCell tc:
                    return string.IsNullOrEmpty(tc.Detail) ? tc.Text : $"{tc.Text} — {tc.Detail}";
                case SwitchCell sc:
                    return $"{sc.Text}: {(sc.On ? "on" : "off")}";
                case EntryCell ec:
                    return $"{ec.Label}: {ec.Text}";
                case ViewCell vc when vc.View != null:
                    var texts = new List<string>();
                    if (vc.View is Label l)
                        texts.Add(LabelText(l));
                    else
                        CollectTexts(vc.View, texts);
                    return texts.Count == 0 ? cell.BindingContext?.ToString() : string.Join(" | ", texts);
                default:
                    return cell?.BindingContext?.ToString();
            }
        }

        static string LabelText(Label label)
        {
            var t = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
            return t?.Replace("\r", "").Replace("\n", " / ").Trim();
        }

        static string Hint(string placeholder) => string.IsNullOrEmpty(placeholder) ? "" : $" \"{placeholder}\"";

        static string Disabled(VisualElement e) => e.IsEnabled ? "" : " (disabled)";

        static string ReadOnly(InputView e) => e.IsReadOnly ? " (read-only)" : "";

        static string SourceName(ImageSource source) => source switch
        {
            FileImageSource f => f.File,
            UriImageSource u => u.Uri?.ToString(),
            FontImageSource g => "glyph " + g.Glyph,
            null => "(no image)",
            _ => "(" + source.GetType().Name + ")",
        };

        public static List<string> PickerChoices(Picker picker)
        {
            if (picker.ItemsSource == null)
                return picker.Items.ToList();
            var list = new List<string>();
            foreach (var item in picker.ItemsSource)
                list.Add(((IPicker)picker).GetItem(list.Count) ?? item?.ToString());
            return list;
        }

        static bool HasTap(Element e) => e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        // ---------------------------------------------------------------- touching it

        ScreenLine Line(int n)
        {
            if (n < 1 || n > lines.Count)
                throw new UserError($"There is no line {n} (the screen has {lines.Count}).");
            return lines[n - 1];
        }

        static void RequireEnabled(Element e)
        {
            for (var x = e; x != null; x = x.Parent)
            {
                // Only the element's own InputTransparent is checked. In MAUI a layout marked
                // InputTransparent also passes input through its children by default, because
                // CascadeInputTransparent defaults to true; so such a child would be refused on a
                // device but can still be used here.
                if (x is VisualElement ve && (!ve.IsEnabled || ve.InputTransparent && x == e))
                    throw new UserError("That is disabled.");
            }
        }

        public string Tap(int n)
        {
            var line = Line(n);
            var e = line.Element;
            if (line.RowList != null && line.RowIndex >= 0)
                return TapRow(line);
            RequireEnabled(e);
            switch (e)
            {
                case Button _:
                case ImageButton _:
                    Focus.Clear(Focus.Current);
                    var b = (IButton)e;
                    b.Pressed();
                    b.Released();
                    b.Clicked();
                    return null;
                case RadioButton radio:
                    radio.IsChecked = true;
                    return null;
                case Switch sw:
                    sw.IsToggled = !sw.IsToggled;
                    return null;
                case CheckBox box:
                    box.IsChecked = !box.IsChecked;
                    return null;
                case InputView _:
                    Focus.Move((VisualElement)e);
                    return "Focused; type with: type N TEXT";
                case Picker picker:
                    Focus.Move(picker);
                    return "Choices: " + string.Join(" | ", PickerChoices(picker)) + "; choose with: pick N ITEM";
                case DatePicker _:
                    return "Choose a date with: pick N dd/mm/yyyy";
                case TimePicker _:
                    return "Choose a time with: pick N hh:mm";
            }
            if (HasTap(e))
            {
                Focus.Clear(Focus.Current);
                SendTapped((View)e);
                return null;
            }
            throw new UserError("Nothing happens when that is tapped.");
        }

        string TapRow(ScreenLine line)
        {
            RequireEnabled(line.RowList);
            Focus.Clear(Focus.Current);
            if (line.RowList is ListView listView)
            {
                if (line.RowCell != null && !line.RowCell.IsEnabled)
                    throw new UserError("That row is disabled.");
                if (listView.IsGroupingEnabled)
                    listView.NotifyRowTapped(line.RowIndex / 10000, line.RowIndex % 10000, line.RowCell);
                else
                    listView.NotifyRowTapped(line.RowIndex, line.RowCell);
                return null;
            }
            var view = (ItemsView)line.RowList;
            if (view is SelectableItemsView s)
            {
                if (s.SelectionMode == SelectionMode.Single)
                    s.SelectedItem = line.RowItem;
                else if (s.SelectionMode == SelectionMode.Multiple)
                {
                    if (s.SelectedItems.Contains(line.RowItem))
                        s.SelectedItems.Remove(line.RowItem);
                    else
                        s.SelectedItems.Add(line.RowItem);
                }
            }
            var cache = rowViews.GetOrCreateValue(view);
            if (cache.TryGetValue(line.RowItem ?? typeof(void), out var rowView) && HasTap(rowView))
                SendTapped(rowView);
            return null;
        }

        static void SendTapped(View view)
        {
            var send = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
            {
                // Only recognizers that need at most one tap are fired. A recognizer that needs a
                // double tap is never triggered here, while on a device the user can tap twice.
                if (tap.NumberOfTapsRequired <= 1)
                    send.Invoke(tap, new object[] { view, null });
            }
        }

        public string Type(int n, string text)
        {
            var e = Line(n).Element;
            RequireEnabled(e);
            switch (e)
            {
                case InputView input:
                    if (input.IsReadOnly)
                        throw new UserError("That is read-only.");
                    Focus.Move(input);
                    // The whole text replaces the old text in one assignment, so TextChanged is
                    // raised once. On a device, typing changes the text one keystroke at a time.
                    input.Text = input.MaxLength >= 0 && text.Length > input.MaxLength ? text.Substring(0, input.MaxLength) : text;
                    Focus.Clear(input);
                    return null;
                case Slider slider:
                    slider.Value = double.Parse(text, UiCulture);
                    return null;
                case Stepper stepper:
                    stepper.Value = double.Parse(text, UiCulture);
                    return null;
            }
            throw new UserError("That does not take text.");
        }

        public string Pick(int n, string item)
        {
            var e = Line(n).Element;
            RequireEnabled(e);
            switch (e)
            {
                case Picker picker:
                    var choices = PickerChoices(picker);
                    var index = choices.FindIndex(c => string.Equals(c, item, StringComparison.OrdinalIgnoreCase));
                    if (index < 0 && int.TryParse(item, out var k) && k >= 1 && k <= choices.Count)
                        index = k - 1;
                    if (index < 0)
                        throw new UserError("No such choice; the choices are: " + string.Join(" | ", choices));
                    Focus.Move(picker);
                    picker.SelectedIndex = index;
                    Focus.Clear(picker);
                    return null;
                case DatePicker datePicker:
                    if (!DateTime.TryParse(item, UiCulture, DateTimeStyles.None, out var date))
                        throw new UserError("Not a date (dd/mm/yyyy).");
                    Focus.Move(datePicker);
                    datePicker.Date = date.Date;
                    Focus.Clear(datePicker);
                    return null;
                case TimePicker timePicker:
                    if (!TimeSpan.TryParse(item, UiCulture, out var time))
                        throw new UserError("Not a time (hh:mm).");
                    Focus.Move(timePicker);
                    timePicker.Time = time;
                    Focus.Clear(timePicker);
                    return null;
            }
            throw new UserError("That is not a picker.");
        }
    }

    public sealed class UserError : Exception
    {
        public UserError(string message) : base(message)
        {
        }
    }
}
