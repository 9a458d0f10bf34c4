using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelreRio.Host
{
    /// <summary>
    /// The screen and the touch: what the user sees of the current page, and the typed commands (tap, type, enter, go, back,
    /// answer, browse, resume) acting on it as a finger or the system would. Each command settles before it returns.
    /// </summary>
    public sealed partial class HeadlessPlatform
    {
        readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> _realized = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        readonly List<string> _notes = new List<string>();
        int _command;
        int _logMark;

        /// <summary>Lines the head adds to the screen under the dialogs, e.g. a loading indicator.</summary>
        public Func<IEnumerable<string>> StatusLines { get; set; }

        /// <summary>One visible thing on the screen.</summary>
        public sealed class ScreenNode
        {
            /// <summary>label, entry, editor, search, button, imagebutton, switch, checkbox, picker, date, webview,
            /// busy, tap (a view with a tap gesture), list, item (a collection's item), text (a cell's text).</summary>
            public string Kind { get; internal set; }

            public Element Element { get; internal set; }

            /// <summary>The x:Name (XAML sets it as StyleId); inside one of the app's named components, "component.name".</summary>
            public string Name { get; internal set; }

            public string Text { get; internal set; }

            public int Depth { get; internal set; }

            /// <summary>The nearest view, itself included, with a tap gesture.</summary>
            public View Tappable { get; internal set; }

            /// <summary>For nodes in a collection's item: the ListView or ItemsView, the item and its group and index.</summary>
            public View Owner { get; internal set; }

            public object Item { get; internal set; }

            public int Group { get; internal set; } = -1;

            public int Index { get; internal set; } = -1;

            /// <summary>For a control with no x:Name and nothing else to tell it by (an empty tap area, a check box, a
            /// switch): its number on the screen, "#1" on, to tap it by.</summary>
            public int Number { get; internal set; }

            public override string ToString()
            {
                var pad = new string(' ', Depth * 2);
                if (Kind == "label" || Kind == "text")
                    return pad + Text;
                if (Kind == "item")
                    return pad + "- " + Text;
                return pad + "[" + Kind + (string.IsNullOrEmpty(Name) ? Number > 0 ? " #" + Number : "" : " " + Name) + "]" + (string.IsNullOrEmpty(Text) ? "" : " " + Text);
            }
        }

        #region Screen

        /// <summary>The visible things of the current page, in tree order.</summary>
        public IReadOnlyList<ScreenNode> Nodes()
        {
            Refresh();
            var nodes = new List<ScreenNode>();
            if (CurrentPage != null)
                Walk(CurrentPage, 0, nodes, null, null);
            var number = 0;
            foreach (var node in nodes.Where(n => string.IsNullOrEmpty(n.Name) && (n.Kind == "checkbox" || n.Kind == "switch" || (n.Kind == "tap" && string.IsNullOrEmpty(n.Text)))))
                node.Number = ++number;
            return nodes;
        }

        /// <summary>The screen as text: location and page; dialogs, device actions and notes since the last command; the
        /// page's toolbar, the tabs, the open flyout; the page's visible things.</summary>
        public string Screen()
        {
            var text = new StringBuilder();
            var page = CurrentPage;
            var shell = Application.Current?.MainPage as Shell;
            text.AppendLine($"== {Location ?? "(no shell)"}  {page?.GetType().FullName ?? "(no page)"}"
                + (string.IsNullOrEmpty(page?.Title) ? "" : $" \"{page.Title}\"")
                + (Application.Current?.MainPage?.Navigation.ModalStack.Count > 0 ? "  (modal)" : ""));
            foreach (var dialog in Dialogs.Where(d => d.Touched == _command || d.IsOpen).ToList())
                text.AppendLine("dialog: " + dialog);
            foreach (var line in StandIn.Log.Skip(_logMark).Select(l => "device: " + l)
                .Concat(_notes.Select(n => "note: " + n)).Concat(StatusLines?.Invoke() ?? new string[0]))
                text.AppendLine(line);
            if (page?.ToolbarItems.Count > 0)
                text.AppendLine("toolbar: " + string.Join(" ", page.ToolbarItems.Select(t => "[" + t.Text + "]")));
            var sections = shell?.CurrentItem?.Items;
            if (sections?.Count > 1)
                text.AppendLine("tabs: " + string.Join(" ", sections.Select(s => "[" + s.Title + (s == shell.CurrentItem.CurrentItem ? "*" : "") + "]")));
            if (shell?.FlyoutIsPresented == true)
                text.AppendLine("flyout: " + string.Join(" ", FlyoutElements(shell).Select(e => "[" + TitleOf(e) + "]")));
            foreach (var node in Nodes())
                text.AppendLine(node.ToString());
            return text.ToString();
        }

        void Walk(Element element, int depth, List<ScreenNode> nodes, View tappable, ScreenNode item)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                tappable = view;
                // A tapped image shows its file, e.g. "[tap] ic_back".
                if (!(element is Label))
                    Add(nodes, "tap", element, (element.GetType().GetProperty("Source")?.GetValue(element) as FileImageSource)?.File, depth++, tappable, item);
            }
            string kind = null, text = null;
            switch (element)
            {
                case Label label:
                    (kind, text) = (tappable == label ? "tap" : "label", label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text);
                    if (string.IsNullOrEmpty(text))
                        return;
                    break;
                case Entry entry:
                    (kind, text) = ("entry", Shown(entry.Text, entry.IsPassword, entry.Placeholder));
                    break;
                case Editor editor:
                    (kind, text) = ("editor", Shown(editor.Text, false, editor.Placeholder));
                    break;
                case SearchBar search:
                    (kind, text) = ("search", Shown(search.Text, false, search.Placeholder));
                    break;
                case Button button:
                    (kind, text) = ("button", button.Text);
                    break;
                case ImageButton imageButton:
                    (kind, text) = ("imagebutton", (imageButton.Source as FileImageSource)?.File);
                    break;
                case Switch toggle:
                    (kind, text) = ("switch", toggle.IsToggled ? "on" : "off");
                    break;
                case CheckBox check:
                    (kind, text) = ("checkbox", check.IsChecked ? "checked" : "unchecked");
                    break;
                case Picker picker:
                    (kind, text) = ("picker", (picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : picker.SelectedItem?.ToString()) ?? picker.Title);
                    break;
                case DatePicker date:
                    (kind, text) = ("date", date.Date.ToString("dd/MM/yyyy"));
                    break;
                case WebView web:
                    (kind, text) = ("webview", (web.Source as UrlWebViewSource)?.Url ?? (web.Source is HtmlWebViewSource ? "(html)" : null));
                    break;
                case ActivityIndicator busy:
                    if (!busy.IsRunning)
                        return;
                    kind = "busy";
                    break;
                case Xamarin.Forms.GoogleMaps.Map map:
                    // The map shows where it was moved to and its pins; a tap on a pin raises PinClicked, as a finger would.
                    Add(nodes, "map", map, map.VisibleRegion?.Center.ToString(), depth, tappable, item);
                    foreach (var pin in map.Pins.ToList())
                        Add(nodes, "pin", map, pin.Label + " (" + pin.Address + ")", depth + 1, null, item).Item = pin;
                    return;
                case ListView list:
                    WalkListView(list, depth, nodes);
                    return;
                case ItemsView items:
                    WalkItemsView(items, depth, nodes);
                    return;
            }
            if (kind != null)
            {
                Add(nodes, kind, element, text, depth, tappable, item);
                return;
            }
            var children = element is ContentPage page ? new Element[] { page.Content } : element.LogicalChildren.ToArray();
            foreach (var child in children.Where(c => c != null))
                Walk(child, depth, nodes, tappable, item);
        }

        static string Shown(string text, bool password, string placeholder) =>
            "\"" + (password ? new string('•', text?.Length ?? 0) : text) + "\"" + (string.IsNullOrEmpty(placeholder) ? "" : " (" + placeholder + ")");

        void WalkListView(ListView list, int depth, List<ScreenNode> nodes)
        {
            Add(nodes, "list", list, null, depth, null, null);
            if (list.HeaderElement is View header)
                Walk(header, depth + 1, nodes, null, null);
            ITemplatedItemsList<Cell> cells = list.TemplatedItems;
            if (!list.IsGroupingEnabled)
            {
                for (var i = 0; i < cells.Count; i++)
                    WalkCell(list, cells[i], -1, i, depth + 1, nodes);
            }
            for (var g = 0; list.IsGroupingEnabled && g < cells.Count; g++)
            {
                var group = cells.GetGroup(g);
                if (group.HeaderContent is TextCell groupHeader && !string.IsNullOrEmpty(groupHeader.Text))
                    Add(nodes, "label", groupHeader, groupHeader.Text, depth + 1, null, null);
                for (var i = 0; i < group.Count; i++)
                    WalkCell(list, group[i], g, i, depth + 1, nodes);
            }
            if (list.FooterElement is View footer)
                Walk(footer, depth + 1, nodes, null, null);
        }

        void WalkCell(ListView list, Cell cell, int group, int index, int depth, List<ScreenNode> nodes)
        {
            var item = AddItem(nodes, list, cell.BindingContext, group, index, depth);
            var start = nodes.Count;
            if (cell is ViewCell viewCell && viewCell.View != null)
                Walk(viewCell.View, depth + 1, nodes, null, item);
            else if (cell is TextCell textCell)
            {
                foreach (var line in new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrEmpty(t)))
                    Add(nodes, "text", cell, line, depth + 1, null, item);
            }
            else if (cell is SwitchCell switchCell)
                Add(nodes, "text", cell, switchCell.Text + (switchCell.On ? " (on)" : " (off)"), depth + 1, null, item);
            Fold(nodes, item, start);
        }

        void WalkItemsView(ItemsView items, int depth, List<ScreenNode> nodes)
        {
            Add(nodes, "list", items, null, depth, null, null);
            var source = items.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var realized = _realized.GetOrCreateValue(items);
            foreach (var stale in realized.Keys.Where(k => !source.Contains(k)).ToList())
            {
                items.RemoveLogicalChild(realized[stale]);
                realized.Remove(stale);
            }
            if (source.Count == 0 && items.EmptyView is View emptyView)
                Walk(emptyView, depth + 1, nodes, null, null);
            else if (source.Count == 0 && items.EmptyView != null)
                Add(nodes, "label", items, items.EmptyView.ToString(), depth + 1, null, null);
            if (items is StructuredItemsView { Header: View header })
                WalkHeaderOrFooter(items, header, depth, nodes);
            var grouped = items is GroupableItemsView groupable && groupable.IsGrouped;
            for (var g = 0; g < source.Count; g++)
            {
                if (grouped && source[g] is IEnumerable group)
                {
                    Add(nodes, "label", items, source[g].ToString(), depth + 1, null, null);
                    var i = 0;
                    foreach (var member in group)
                        WalkItem(items, realized, member, g, i++, depth + 1, nodes);
                }
                else
                {
                    WalkItem(items, realized, source[g], -1, g, depth + 1, nodes);
                }
            }
            if (items is StructuredItemsView { Footer: View footer })
                WalkHeaderOrFooter(items, footer, depth, nodes);
        }

        /// <summary>A collection's header or footer view: as a renderer shows it, a logical child of the collection.</summary>
        void WalkHeaderOrFooter(ItemsView items, View view, int depth, List<ScreenNode> nodes)
        {
            if (view.Parent == null)
                items.AddLogicalChild(view);
            Walk(view, depth + 1, nodes, null, null);
        }

        void WalkItem(ItemsView items, Dictionary<object, View> realized, object data, int group, int index, int depth, List<ScreenNode> nodes)
        {
            var item = AddItem(nodes, items, data, group, index, depth);
            var start = nodes.Count;
            if (data != null && !realized.ContainsKey(data))
            {
                // As a renderer realizes an item: the template's view, bound to the item, a logical child of the list.
                var template = items.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(data, items) : items.ItemTemplate;
                if (template?.CreateContent() is View created)
                {
                    created.BindingContext = data;
                    items.AddLogicalChild(created);
                    realized[data] = created;
                }
            }
            if (data != null && realized.TryGetValue(data, out var view))
                Walk(view, depth + 1, nodes, null, item);
            else
                Add(nodes, "text", items, data?.ToString(), depth + 1, null, item);
            Fold(nodes, item, start);
        }

        ScreenNode AddItem(List<ScreenNode> nodes, View owner, object data, int group, int index, int depth)
        {
            var item = Add(nodes, "item", owner, null, depth, null, null);
            (item.Owner, item.Item, item.Group, item.Index) = (owner, data, group, index);
            return item;
        }

        /// <summary>An item's leading plain texts print on its own line: "- text | text".</summary>
        static void Fold(List<ScreenNode> nodes, ScreenNode item, int start)
        {
            var texts = nodes.Skip(start).TakeWhile(n => n.Kind == "label" || n.Kind == "text").ToList();
            item.Text = string.Join(" | ", texts.Select(n => n.Text));
            nodes.RemoveRange(start, texts.Count);
        }

        static ScreenNode Add(List<ScreenNode> nodes, string kind, Element element, string text, int depth, View tappable, ScreenNode item)
        {
            var node = new ScreenNode { Kind = kind, Element = element, Name = NameOf(element), Text = text, Depth = depth, Tappable = tappable };
            if (item != null)
                (node.Owner, node.Item, node.Group, node.Index) = (item.Owner, item.Item, item.Group, item.Index);
            nodes.Add(node);
            return node;
        }

        static string NameOf(Element element)
        {
            var component = Ancestors(element).FirstOrDefault(a => !string.IsNullOrEmpty(a.StyleId) && a.GetType().Assembly != typeof(View).Assembly);
            return component == null ? element.StyleId : component.StyleId + (string.IsNullOrEmpty(element.StyleId) ? "" : "." + element.StyleId);
        }

        static IEnumerable<Element> Ancestors(Element element)
        {
            for (var parent = element.Parent; parent != null && !(parent is Page); parent = parent.Parent)
                yield return parent;
        }

        static IEnumerable<Element> FlyoutElements(Shell shell) => ((IShellController)shell).GenerateFlyoutGrouping().SelectMany(g => g);

        static string TitleOf(Element element) => (element as BaseShellItem)?.Title ?? (element as MenuItem)?.Text;

        static bool Same(string a, string b) => a != null && b != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);

        #endregion

        #region Commands

        /// <summary>An error in a typed command (nothing to tap, no such entry, no such route).</summary>
        public sealed class CommandException : Exception
        {
            public CommandException(string message)
                : base(message)
            {
            }
        }

        /// <summary>Prints the screen, then reads commands until the input ends, printing the screen after each. While it
        /// waits for a line the app keeps running (its timers, delays and answers), as on a device.</summary>
        public void RunConsole(TextReader input, TextWriter output)
        {
            output.Write(Execute("show"));
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                for (var read = input.ReadLine(); read != null; read = input.ReadLine())
                    lines.Add(read);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();
            while (!lines.IsCompleted)
            {
                if (!lines.TryTake(out var line, 20))
                {
                    try
                    {
                        while (RunOne())
                        {
                        }
                    }
                    catch (Exception ex)
                    {
                        output.WriteLine("! crash: " + ex);
                    }
                    continue;
                }
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#", StringComparison.Ordinal))
                    continue;
                output.WriteLine("> " + line.Trim());
                output.Write(Execute(line));
                output.Flush();
            }
        }

        /// <summary>Runs one typed command (show, tap, type, enter, go, back, answer, browse, resume) and returns the screen after it,
        /// with the error if it failed. A crash of the app is reported, not thrown.</summary>
        public string Execute(string line)
        {
            _command++;
            _notes.Clear();
            _logMark = StandIn.Log.Count;
            var parts = (line ?? "").Trim().Split(' ', 2);
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            string error = null;
            try
            {
                switch (parts[0].ToLowerInvariant())
                {
                    case "":
                    case "show":
                        Settle();
                        break;
                    case "tap":
                        Tap(rest);
                        break;
                    case "type":
                        var quoted = rest.StartsWith("\"", StringComparison.Ordinal) ? rest.IndexOf('"', 1) : -1;
                        var target = quoted > 0 ? rest.Substring(1, quoted - 1) : rest.Split(' ', 2)[0];
                        Type(target, rest.Substring(Math.Min(rest.Length, quoted > 0 ? quoted + 1 : target.Length)).Trim());
                        break;
                    case "enter":
                        Enter(rest);
                        break;
                    case "go":
                        Go(rest);
                        break;
                    case "back":
                        Back();
                        break;
                    case "answer":
                        Answer(rest);
                        break;
                    case "browse":
                        Browse(rest);
                        break;
                    case "resume":
                        Resume();
                        break;
                    default:
                        error = "unknown command (show, tap, type, enter, go, back, answer, browse, resume): " + parts[0];
                        break;
                }
            }
            catch (Exception ex)
            {
                error = ex is CommandException ? ex.Message : "crash: " + ex;
            }
            return Screen() + (error == null ? "" : "! " + error + Environment.NewLine);
        }

        /// <summary>
        /// Taps what shows <paramref name="target"/> as its text or x:Name (or its number, "#2"): a button, an image button, a view with a tap
        /// gesture (or a text in one), a switch or check box, a collection's item, then a toolbar item, a
        /// tab, a flyout item or menu item. Exact matches first, then ignoring case, then texts containing it.
        /// </summary>
        public void Tap(string target)
        {
            CheckMainThread();
            var candidates = Nodes().Where(n => n.Kind != "list" && n.Kind != "webview" && n.Kind != "busy").ToList();
            var node = candidates.FirstOrDefault(n => n.Name == target || n.Element.StyleId == target || Texts(n).Contains(target) || (n.Number > 0 && "#" + n.Number == target))
                ?? candidates.FirstOrDefault(n => Same(n.Name, target) || Same(n.Element.StyleId, target) || Texts(n).Any(t => Same(t, target)))
                ?? candidates.FirstOrDefault(n => (n.Text ?? "").IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0);
            var shell = Application.Current?.MainPage as Shell;
            var toolbar = CurrentPage?.ToolbarItems.FirstOrDefault(t => Same(t.Text, target) || Same(t.StyleId, target));
            var shellItem = shell?.CurrentItem?.Items.FirstOrDefault(s => Same(s.Title, target) || Same(s.Route, target))
                ?? (shell == null ? null : FlyoutElements(shell).FirstOrDefault(e => Same(TitleOf(e), target) || Same((e as BaseShellItem)?.Route, target)));
            if (node != null)
                TapNode(node);
            else if (toolbar != null)
                ((IMenuItemController)toolbar).Activate();
            else if (shellItem != null)
                ((IShellController)shell).OnFlyoutItemSelected(shellItem);
            else
                throw new CommandException($"nothing to tap shows \"{target}\"");
            Settle();
        }

        /// <summary>A node's text; for an item shown as "a | b", each part.</summary>
        static string[] Texts(ScreenNode node) =>
            node.Text == null ? new string[0] : node.Kind == "item" ? node.Text.Split(" | ") : new[] { node.Text };

        void TapNode(ScreenNode node)
        {
            var what = node.Text ?? node.Name;
            var enabled = node.Tappable ?? node.Element as VisualElement ?? node.Owner;
            if (enabled != null && !enabled.IsEnabled)
                throw new CommandException($"\"{what}\" is disabled");
            if (node.Element is IButtonController button && (node.Kind == "button" || node.Kind == "imagebutton"))
                button.SendClicked();
            else if (node.Element is Switch toggle)
                toggle.IsToggled = !toggle.IsToggled;
            else if (node.Element is CheckBox check)
                check.IsChecked = !check.IsChecked;
            else if (node.Element is Xamarin.Forms.GoogleMaps.Map map && node.Kind == "pin")
                map.SendPinClicked((Xamarin.Forms.GoogleMaps.Pin)node.Item);
            else if (node.Element is Xamarin.Forms.GoogleMaps.Map mapArea && node.Tappable == null)
                mapArea.SendMapClicked(mapArea.VisibleRegion?.Center ?? default);
            else if (node.Tappable != null)
                node.Tappable.GestureRecognizers.OfType<TapGestureRecognizer>().ToList().ForEach(g => g.SendTapped(node.Tappable));
            else if (node.Owner is ListView list && node.Group >= 0)
                list.NotifyRowTapped(node.Group, node.Index, null);
            else if (node.Owner is ListView flatList)
                flatList.NotifyRowTapped(node.Index, null);
            else if (node.Owner is SelectableItemsView selectable && selectable.SelectionMode == SelectionMode.Single)
                selectable.SelectedItem = node.Item;
            else if (node.Owner is SelectableItemsView multiple && multiple.SelectionMode == SelectionMode.Multiple && !multiple.SelectedItems.Contains(node.Item))
                multiple.SelectedItems.Add(node.Item);
            else if (node.Owner is CarouselView carousel)
                carousel.CurrentItem = node.Item;
            else
                throw new CommandException($"\"{what}\" is shown but nothing happens on a tap there");
        }

        /// <summary>
        /// Types <paramref name="text"/> into the Entry, Editor or SearchBar with that x:Name or placeholder, else into the
        /// first one inside the view with that x:Name or Placeholder (the app's entry components): it gets the focus, its
        /// text is replaced (cut at MaxLength, as the keyboard does), and it loses the focus. A Picker (by its component's
        /// TitleText) gets the item showing <paramref name="text"/> selected, as a tap in its list would. A DatePicker (by the
        /// date it shows) gets the date <paramref name="text"/> (dd/MM/yyyy), as its calendar would.
        /// </summary>
        public void Type(string target, string text)
        {
            CheckMainThread();
            var input = FindInput(target);
            if (!input.IsEnabled || (input as InputView)?.IsReadOnly == true)
                throw new CommandException($"entry \"{target}\" is disabled");
            input.SetValue(VisualElement.IsFocusedPropertyKey, true);
            if (input is Picker picker)
                picker.SelectedIndex = picker.Items.IndexOf(picker.Items.FirstOrDefault(i => Same(i, text))
                    ?? throw new CommandException($"the picker has no \"{text}\": {string.Join(", ", picker.Items)}"));
            else if (input is DatePicker date)
                date.Date = DateTime.ParseExact(text, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            else if (input is InputView view)
                view.Text = view.MaxLength >= 0 && text.Length > view.MaxLength ? text.Substring(0, view.MaxLength) : text;
            else
                ((SearchBar)input).Text = text;
            input.SetValue(VisualElement.IsFocusedPropertyKey, false);
            Settle();
        }

        VisualElement FindInput(string target)
        {
            var inputs = Nodes().Select(n => n.Element).Where(e => e is InputView || e is SearchBar || e is Picker || e is DatePicker).Cast<VisualElement>().ToList();
            return inputs.FirstOrDefault(e => Same(e.StyleId, target) || Same(PlaceholderOf(e), target))
                ?? inputs.FirstOrDefault(e => Ancestors(e).Any(a => Same(a.StyleId, target) || Same(PlaceholderOf(a), target)))
                ?? inputs.FirstOrDefault(e => Same(NameOf(e), target))
                ?? inputs.FirstOrDefault(e => e is DatePicker d && Same(d.Date.ToString("dd/MM/yyyy"), target))
                ?? throw new CommandException($"no entry is named or shows \"{target}\"");
        }

        /// <summary>The keyboard's return key in the Entry that <see cref="Type"/> would type into: Completed and its
        /// ReturnCommand.</summary>
        public void Enter(string target)
        {
            CheckMainThread();
            if (!(FindInput(target) is Entry entry) || !entry.IsEnabled)
                throw new CommandException($"no enabled entry \"{target}\" to press return in");
            ((IEntryController)entry).SendCompleted();
            Settle();
        }

        static string PlaceholderOf(Element element) =>
            (element.GetType().GetProperty("Placeholder", typeof(string)) ?? element.GetType().GetProperty("TitleText", typeof(string)))?.GetValue(element) as string;

        /// <summary>Shell.GoToAsync, as the app's own calls do. An absolute route may leave out the tab's implicit route
        /// ("//main/home"), as the printed location does.</summary>
        public void Go(string route)
        {
            CheckMainThread();
            var shell = Application.Current?.MainPage as Shell ?? throw new CommandException("the main page is not a Shell");
            var task = shell.GoToAsync(route);
            if (Pump(() => task.IsCompleted) && task.Exception?.InnerException is ArgumentException ex)
            {
                var parts = route.StartsWith("//", StringComparison.Ordinal) ? route.Substring(2).Split('/') : new string[0];
                var item = parts.Length > 1 ? shell.Items.FirstOrDefault(i => i.Route == parts[0]) : null;
                var content = item?.Items.SelectMany(s => s.Items).FirstOrDefault(c => c.Route == parts[1] || ((ShellSection)c.Parent).Route == parts[1]);
                if (content == null)
                    throw new CommandException($"no route \"{route}\": {ex.Message}");
                task = shell.GoToAsync("//" + string.Join("/", new[] { item.Route, ((ShellSection)content.Parent).Route, content.Route }.Concat(parts.Skip(2))));
                Pump(() => task.IsCompleted);
            }
            if (!task.IsCompleted)
                throw new CommandException($"navigation to \"{route}\" did not finish");
            task.GetAwaiter().GetResult();
            Settle();
        }

        /// <summary>The system back button: the page may handle it; else the top modal page, or pushed page, is popped.</summary>
        public void Back()
        {
            CheckMainThread();
            var main = Application.Current?.MainPage ?? throw new CommandException("no main page");
            var modal = main.Navigation.ModalStack.LastOrDefault();
            // A page that closed itself on back (as popups do) is not popped twice.
            if (modal != null && !modal.SendBackButtonPressed() && main.Navigation.ModalStack.LastOrDefault() == modal)
                main.Navigation.PopModalAsync();
            else if (modal == null && !main.SendBackButtonPressed())
                StandIn.Record("back: nothing to go back to (the app would close)");
            Settle();
        }

        /// <summary>The app goes to the background and comes back, as when the user switches apps: OnSleep, then
        /// OnResume.</summary>
        public void Resume()
        {
            CheckMainThread();
            Application.Current.SendSleep();
            Application.Current.SendResume();
            Settle();
        }

        /// <summary>The page's web view goes to <paramref name="url"/>, as the browser in it would: Navigating (which the app
        /// may cancel), then the source changes and Navigated.</summary>
        public void Browse(string url)
        {
            CheckMainThread();
            var web = Nodes().Select(n => n.Element).OfType<WebView>().FirstOrDefault() ?? throw new CommandException("no web view on this page");
            var source = new UrlWebViewSource { Url = url };
            var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, url);
            ((IWebViewController)web).SendNavigating(navigating);
            if (!navigating.Cancel)
            {
                ((IElementController)web).SetValueFromRenderer(WebView.SourceProperty, source);
                ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, WebNavigationResult.Success));
            }
            Settle();
        }

        #endregion
    }
}
