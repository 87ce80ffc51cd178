// Stand-in for Xamarin.Forms (not served): the renderer. Draws the visible page as lines of text and lets the
// host act on it (tap visible text, type into a field, select a list item, press back, find where a swipe or a pull lands).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace Xamarin.Forms.Internals
{
    public static class ScreenText
    {
        // Extra lines drawn over the page (dialogs, toasts, browser); other stand-ins or the host register them.
        public static readonly List<Func<IEnumerable<string>>> Overlays = new List<Func<IEnumerable<string>>>();

        sealed class Item
        {
            public string Text;
            public Element Element;
            public Action Activate;
            public bool IsRow;
            public InputTarget Input;
        }

        sealed class InputTarget
        {
            public Element Element;
            public string Label;
            public Action<string> Set;
            public Action Submit;
        }

        sealed class Canvas
        {
            public readonly List<string> Lines = new List<string>();
            public readonly List<Item> Items = new List<Item>();
            public readonly List<InputTarget> Inputs = new List<InputTarget>();
            public string LastLabel;

            public void Add(string line, Element e, Action activate, bool isRow = false, InputTarget input = null)
            {
                Lines.Add(line);
                Items.Add(new Item { Text = line, Element = e, Activate = activate, IsRow = isRow, Input = input });
            }
        }

        // The page the user looks at: top modal or MainPage, through navigation/tabs/flyout detail.
        public static Page CurrentPage(Application app)
        {
            var page = app?.ModalStack.LastOrDefault() ?? app?.MainPage;
            return Innermost(page);
        }

        static Page Innermost(Page page)
        {
            for (int i = 0; i < 32 && page != null; i++)
            {
                Page next = page is NavigationPage np ? np.CurrentPage
                    : page is TabbedPage tp ? tp.CurrentPage
                    : page is CarouselPage cp ? cp.CurrentPage
                    : page is FlyoutPage fp ? fp.Detail
                    : null;
                if (next == null) return page;
                page = next;
            }
            return page;
        }

        public static IReadOnlyList<string> Render(Application app) => Draw(app).Lines;

        public static string RenderText(Application app) => string.Join(Environment.NewLine, Render(app));

        static Canvas Draw(Application app)
        {
            var canvas = new Canvas();
            var top = app?.ModalStack.LastOrDefault() ?? app?.MainPage;
            if (top == null) { canvas.Lines.Add("(no page)"); return canvas; }
            DrawPage(top, canvas, new List<Page>());
            foreach (var overlay in Overlays.ToList())
            {
                IEnumerable<string> lines = null;
                try { lines = overlay(); } catch (Exception e) { lines = new[] { "(overlay failed: " + e.Message + ")" }; }
                if (lines != null) canvas.Lines.AddRange(lines);
            }
            return canvas;
        }

        static void DrawPage(Page page, Canvas canvas, List<Page> chain)
        {
            chain.Add(page);
            switch (page)
            {
                case NavigationPage np:
                    if (np.CurrentPage != null) DrawPage(np.CurrentPage, canvas, chain);
                    return;
                case TabbedPage tp:
                    DrawTabs(tp, tp.Children, tp.CurrentPage, p => tp.CurrentPage = p, canvas);
                    if (tp.CurrentPage != null) DrawPage(tp.CurrentPage, canvas, chain);
                    return;
                case CarouselPage cp:
                    DrawTabs(cp, cp.Children, cp.CurrentPage, p => cp.CurrentPage = (ContentPage)p, canvas);
                    if (cp.CurrentPage != null) DrawPage(cp.CurrentPage, canvas, chain);
                    return;
                case FlyoutPage fp:
                    if (fp.IsPresented && fp.Flyout != null)
                    {
                        canvas.Add("[menu open]", fp, () => fp.IsPresented = false);
                        DrawContentPage(fp.Flyout, canvas, new List<Page> { fp.Flyout }, false);
                        canvas.Lines.Add("----");
                    }
                    else if (fp.Flyout != null)
                        canvas.Add("[menu]", fp, () => fp.IsPresented = true);
                    if (fp.Detail != null) DrawPage(fp.Detail, canvas, chain);
                    return;
            }
            DrawContentPage(page, canvas, chain, true);
        }

        static void DrawTabs(Page owner, IEnumerable<Page> pages, Page current, Action<Page> select, Canvas canvas)
        {
            var tabs = pages.ToList();
            if (tabs.Count < 2) return;
            var line = new StringBuilder("Tabs:");
            foreach (var p in tabs)
            {
                var title = Clean(p.Title) ?? "(tab)";
                line.Append(ReferenceEquals(p, current) ? " [*" + title + "*]" : " [" + title + "]");
            }
            canvas.Lines.Add(line.ToString());
            foreach (var p in tabs)
            {
                var title = Clean(p.Title);
                if (title != null) canvas.Items.Add(new Item { Text = title, Element = owner, Activate = () => select(p) });
            }
        }

        static void DrawContentPage(Page page, Canvas canvas, List<Page> chain, bool header)
        {
            if (header)
            {
                // the navigation bar shows the page its navigation page holds (a tabbed/carousel page, not its current child)
                var nav = chain.OfType<NavigationPage>().LastOrDefault();
                var bar = nav != null && chain.IndexOf(nav) + 1 < chain.Count ? chain[chain.IndexOf(nav) + 1] : page;
                var titleView = NavigationPage.GetTitleView(bar) ?? NavigationPage.GetTitleView(page);
                var title = Clean(bar.Title) ?? Clean(page.Title);
                bool modal = page.Parent is Application app && app.ModalStack.Contains(page);
                bool canGoBack = modal || chain.OfType<NavigationPage>().Any(n => n.Stack.Count > 1);
                // The bar line and its back arrow are drawn whatever
                // NavigationPage.SetHasNavigationBar and SetHasBackButton say. The real navigation
                // page hides the bar or the arrow when these are false.
                canvas.Lines.Add("== " + (canGoBack ? "< " : "") + (title ?? "") + " ==");
                // the navigation bar's back arrow pops its navigation page (it does not ask the page, as the back key does)
                var pushed = chain.OfType<NavigationPage>().LastOrDefault(n => n.Stack.Count > 1);
                if (pushed != null) canvas.Items.Add(new Item { Text = "<", Element = pushed, Activate = () => pushed.PopAsync() });
                if (titleView != null) DrawElement(titleView, canvas, null, null, true);
                // an icon-only toolbar item is shown by its AutomationId, else by its icon's name
                string ToolbarText(ToolbarItem t) => Clean(t.Text) ?? (t.IconImageSource != null ? Clean(t.AutomationId) ?? Clean((t.IconImageSource as FileImageSource)?.File) : null);
                // Toolbar items of every order are drawn in one row. On Android, the real
                // navigation bar puts secondary items in an overflow menu instead.
                var toolbar = chain.SelectMany(p => p.ToolbarItems).Where(t => ToolbarText(t) != null).ToList();
                if (toolbar.Count > 0)
                {
                    canvas.Lines.Add("Toolbar: " + string.Join(" | ", toolbar.Select(t => "[" + ToolbarText(t) + "]")));
                    foreach (var t in toolbar) canvas.Items.Add(new Item { Text = ToolbarText(t), Element = t, Activate = t.Activate });
                }
                if (chain.Any(p => p.IsBusy)) canvas.Lines.Add("(busy)");
            }
            foreach (var child in page.VisualChildren.ToList()) DrawElement(child, canvas, null, null, true);
        }

        // tap: what activating this subtree does (nearest gesture/row); row: the list row this subtree belongs to.
        static void DrawElement(Element element, Canvas canvas, Action tap, Action row, bool enabled)
        {
            if (element is VisualElement ve)
            {
                // InputTransparent is not checked, so a view that the real framework lets taps
                // pass through still gets its own tap action here and catches them.
                if (!ve.IsVisible || ve.Opacity <= 0) return;
                enabled = enabled && ve.IsEnabled;
            }
            var gestures = (element as View)?.GestureRecognizers ?? (element as GestureElement)?.GestureRecognizers;
            var taps = gestures?.OfType<TapGestureRecognizer>().ToList();
            if (taps != null && taps.Count > 0 && enabled)
            {
                var view = element as View;
                // One activation fires every tap recognizer on the view, whatever its
                // NumberOfTapsRequired. On the real platforms, a recognizer that needs two taps
                // does not fire on a single tap.
                tap = () => { foreach (var t in taps) t.SendTapped(view); };
            }
            var act = tap ?? row;

            switch (element)
            {
                case Label label:
                    {
                        var formatted = label.FormattedText;
                        if (formatted != null && formatted.Spans.Any(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any()))
                        {
                            foreach (var span in formatted.Spans)
                            {
                                var t = Clean(span.Text);
                                if (t == null) continue;
                                var spanTaps = span.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                                canvas.Add(t, span, spanTaps.Count > 0 ? () => { foreach (var g in spanTaps) g.SendTapped(label); } : act);
                            }
                            canvas.LastLabel = Clean(formatted.ToString());
                            return;
                        }
                        var text = Clean(formatted != null ? formatted.ToString() : label.Text);
                        if (text != null) { canvas.Add(text, label, act); canvas.LastLabel = text; }
                        // a tappable icon (glyph only): shown by its AutomationId, as images are
                        else if (tap != null && label.AutomationId != null && !string.IsNullOrWhiteSpace(label.Text)) canvas.Add("(" + label.AutomationId + ")", label, act);
                        return;
                    }
                case Button button:
                    {
                        var text = Clean(button.Text) ?? Clean(button.AutomationId) ?? "button";
                        bool can = enabled && (button.Command == null || button.Command.CanExecute(button.CommandParameter));
                        canvas.Add("[" + text + "]" + (can ? "" : " (disabled)"), button, can ? (Action)button.SendClicked : null);
                        return;
                    }
                case InputView input:
                    {
                        var kind = input is SearchBar ? "Search" : input is Editor ? "Editor" : "Entry";
                        var value = input.Text;
                        if (!string.IsNullOrEmpty(value) && input is Entry e && e.IsPassword) value = new string('*', value.Length);
                        var shown = string.IsNullOrEmpty(value) ? "[" + (Clean(input.Placeholder) ?? "") + "]" : value;
                        var target = new InputTarget
                        {
                            Element = input,
                            Label = canvas.LastLabel,
                            Set = s => input.SetValueFromUser(InputView.TextProperty, s),
                            Submit = input is Entry en ? en.SendCompleted : input is SearchBar sb ? sb.OnSearchButtonPressed : input is Editor ed ? ed.SendCompleted : (Action)null
                        };
                        canvas.Inputs.Add(target);
                        canvas.Add(kind + ": " + shown + (enabled && !input.IsReadOnly ? "" : " (read-only)"), input, act, input: target);
                        return;
                    }
                case Switch sw:
                    {
                        var target = new InputTarget { Element = sw, Label = canvas.LastLabel, Set = s => sw.SetValueFromUser(Switch.IsToggledProperty, ParseBool(s, sw.IsToggled)) };
                        canvas.Inputs.Add(target);
                        canvas.Add("Switch: " + (sw.IsToggled ? "on" : "off"), sw, enabled ? () => sw.SetValueFromUser(Switch.IsToggledProperty, !sw.IsToggled) : (Action)null, input: target);
                        return;
                    }
                case Picker picker:
                    {
                        var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : null;
                        var target = new InputTarget
                        {
                            Element = picker,
                            Label = Clean(picker.Title) ?? canvas.LastLabel,
                            Set = s =>
                            {
                                int i = picker.Items.ToList().FindIndex(x => string.Equals(x?.Trim(), s.Trim(), StringComparison.OrdinalIgnoreCase));
                                if (i < 0) i = picker.Items.ToList().FindIndex(x => x != null && x.IndexOf(s.Trim(), StringComparison.OrdinalIgnoreCase) >= 0);
                                if (i < 0 && int.TryParse(s, out var n)) i = n - 1;
                                if (i < 0 || i >= picker.Items.Count) throw new ArgumentException("no choice \"" + s + "\"; choices: " + string.Join(", ", picker.Items));
                                picker.SetValueFromUser(Picker.SelectedIndexProperty, i);
                            }
                        };
                        canvas.Inputs.Add(target);
                        canvas.Add("Picker " + (Clean(picker.Title) ?? "") + ": " + (selected ?? "(none)") + "  {" + string.Join(" | ", picker.Items) + "}", picker, act, input: target);
                        return;
                    }
                case DatePicker dp:
                    {
                        var target = new InputTarget
                        {
                            Element = dp,
                            Label = canvas.LastLabel,
                            Set = s => dp.SetValueFromUser(DatePicker.DateProperty, DateTime.Parse(s, CultureInfo.CurrentCulture))
                        };
                        canvas.Inputs.Add(target);
                        canvas.Add("Date: " + dp.Date.ToString(string.IsNullOrEmpty(dp.Format) ? "d" : dp.Format, CultureInfo.CurrentCulture), dp, act, input: target);
                        return;
                    }
                case TimePicker tp:
                    {
                        var target = new InputTarget { Element = tp, Label = canvas.LastLabel, Set = s => tp.SetValueFromUser(TimePicker.TimeProperty, TimeSpan.Parse(s, CultureInfo.InvariantCulture)) };
                        canvas.Inputs.Add(target);
                        canvas.Add("Time: " + DateTime.Today.Add(tp.Time).ToString(string.IsNullOrEmpty(tp.Format) ? "t" : tp.Format, CultureInfo.CurrentCulture), tp, act, input: target);
                        return;
                    }
                case ActivityIndicator ai:
                    if (ai.IsRunning) canvas.Lines.Add("(loading...)");
                    return;
                case ProgressBar pb:
                    canvas.Lines.Add("Progress: " + Math.Round(pb.Progress * 100) + "%");
                    return;
                case WebView web:
                    {
                        // A web view that edits text (a two-way Text property, as an HTML editor control has) takes typing.
                        var textProperty = web.GetType().GetField("TextProperty", BindingFlags.Public | BindingFlags.Static)?.GetValue(null) as BindableProperty;
                        if (textProperty != null && textProperty.ReturnType == typeof(string) && textProperty.DefaultBindingMode == BindingMode.TwoWay)
                        {
                            var target = new InputTarget { Element = web, Label = canvas.LastLabel, Set = s => web.SetValueFromUser(textProperty, s) };
                            canvas.Inputs.Add(target);
                            canvas.Add("Editor: " + (Clean(web.GetValue(textProperty) as string) ?? "[" + (Clean(web.AutomationId) ?? "") + "]"), web, act, input: target);
                            return;
                        }
                        canvas.Add("Web: " + (web.CurrentUrl ?? web.Source?.ToString() ?? "(empty)"), web, act);
                        return;
                    }
                case ListView list:
                    DrawList(list, canvas, enabled);
                    return;
                case ItemsView items:
                    {
                        var realized = items.RealizedItems;
                        if (realized.Count == 0)
                        {
                            if (items.EmptyView is View empty) DrawElement(empty, canvas, tap, row, enabled);
                            else if (Clean(items.EmptyView?.ToString()) is string emptyText) canvas.Lines.Add(emptyText);
                        }
                        foreach (var r in realized) DrawElement(r.View, canvas, tap, row, enabled);
                        return;
                    }
                case Image _:
                case BoxView _:
                    if (act != null && element.AutomationId != null) canvas.Add("(" + element.AutomationId + ")", element, act);
                    return;
            }

            int before = canvas.Items.Count;
            foreach (var child in element.VisualChildren.ToList()) DrawElement(child, canvas, (element is Grid grid ? CoveringTap(grid, child) : null) ?? tap, row, enabled);
            if (canvas.Items.Count == before && act != null && tap != null && element.AutomationId != null && element is View)
                canvas.Add("(" + element.AutomationId + ")", element, act);
        }

        static void DrawList(ListView list, Canvas canvas, bool enabled)
        {
            var rows = list.RealizedRows;
            if (rows.Count == 0 && list.IsRefreshing) canvas.Lines.Add("(refreshing...)");
            foreach (var r in rows)
            {
                int start = canvas.Lines.Count, itemsStart = canvas.Items.Count;
                Action tapRow = r.IsGroupHeader || !enabled ? null : (Action)(() => list.SendItemTapped(r.Item));
                if (r.Cell is ViewCell vc && vc.View != null) DrawElement(vc.View, canvas, null, tapRow, enabled && r.Cell.IsEnabled);
                else if (r.Cell == null && r.Item != null) canvas.Add(Clean(r.Item.ToString()) ?? "", list, tapRow);
                else if (r.Cell != null && CellText(r.Cell) is string cellText) canvas.Add(cellText, r.Cell, tapRow);
                if (canvas.Lines.Count == start) continue;
                canvas.Lines[start] = (r.IsGroupHeader ? "# " : "- ") + canvas.Lines[start];
                for (int i = start + 1; i < canvas.Lines.Count; i++) canvas.Lines[i] = "  " + canvas.Lines[i];
                for (int i = itemsStart; i < canvas.Items.Count; i++) canvas.Items[i].IsRow = !r.IsGroupHeader;
                if (r.Cell != null)
                    foreach (var m in r.Cell.ContextActions.Where(m => Clean(m.Text) != null))
                    {
                        // Context actions are drawn and tappable at once. The real list view shows
                        // them only after a long press or a swipe on the row.
                        canvas.Lines.Add("  [" + Clean(m.Text) + "]");
                        canvas.Items.Add(new Item { Text = Clean(m.Text), Element = m, Activate = m.Activate });
                    }
            }
        }

        // A touch lands on the topmost view: an empty grid child with a tap gesture declared later over the same cell
        // (a transparent tap area) takes the taps on what it covers.
        static Action CoveringTap(Grid grid, Element child)
        {
            var children = ((IList<View>)grid.Children).ToList();
            int r = Grid.GetRow(child), c = Grid.GetColumn(child);
            foreach (var o in children.Skip(children.IndexOf(child as View) + 1).Reverse())
            {
                var taps = o.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                if (taps.Count == 0 || o.VisualChildren.Any() || !o.IsVisible || !o.IsEnabled) continue;
                if (r >= Grid.GetRow(o) && r < Grid.GetRow(o) + Grid.GetRowSpan(o) && c >= Grid.GetColumn(o) && c < Grid.GetColumn(o) + Grid.GetColumnSpan(o))
                    return () => { foreach (var t in taps) t.SendTapped(o); };
            }
            return null;
        }

        // A cell that its platform renderer draws (no View): its own text properties, in declaration order.
        static string CellText(Cell cell)
        {
            var texts = cell.GetType().GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)
                .Select(f => f.GetValue(null) as BindableProperty)
                .Where(p => p != null && p.ReturnType == typeof(string))
                .Select(p => Clean(cell.GetValue(p) as string))
                .Where(t => !string.IsNullOrWhiteSpace(t));
            var line = string.Join("  ", texts);
            return line.Length == 0 ? null : line;
        }

        static bool ParseBool(string s, bool current)
        {
            s = s.Trim().ToLowerInvariant();
            if (s == "on" || s == "true" || s == "ja" || s == "1" || s == "aan") return true;
            if (s == "off" || s == "false" || s == "nee" || s == "0" || s == "uit") return false;
            return !current;
        }

        // Drops icon-font glyphs (private use area) and surrounding whitespace; null when nothing is left.
        static string Clean(string text)
        {
            if (text == null) return null;
            var sb = new StringBuilder(text.Length);
            // Characters outside the basic plane, such as emoji stored as surrogate pairs, are
            // dropped as well, though a real label shows them. Line breaks become spaces, so a
            // multi-line text stays on one drawn line.
            foreach (var c in text) if (!(c >= '\uE000' && c <= '\uF8FF') && !char.IsSurrogate(c)) sb.Append(c == '\n' || c == '\r' ? ' ' : c);
            var s = sb.ToString().Trim();
            return s.Length == 0 ? null : s;
        }

        static Item Find(IEnumerable<Item> items, string text)
        {
            var t = text.Trim();
            var list = items.Where(i => i.Text != null).ToList();
            string Bare(string s) => s.Trim().TrimStart('-', '#', ' ').Trim('[', ']', ' ').Replace(" (disabled)", "");
            bool Same(Item i, string s) => string.Equals(Bare(i.Text), s, StringComparison.OrdinalIgnoreCase);
            // "<text> <n>": the n-th of the controls showing that same text (an icon by its name), top to bottom
            var nth = Regex.Match(t, @"^(.+?)\s+(\d+)$");
            var same = nth.Success ? list.Where(i => Same(i, nth.Groups[1].Value) || Same(i, "(" + nth.Groups[1].Value + ")")).ToList() : new List<Item>();
            int n = nth.Success && int.TryParse(nth.Groups[2].Value, out var k) ? k : 0;
            return list.FirstOrDefault(i => Same(i, t) && i.Activate != null)
                ?? list.FirstOrDefault(i => Same(i, t))
                ?? (n >= 1 && n <= same.Count ? same[n - 1] : null)
                ?? list.FirstOrDefault(i => i.Text.IndexOf(t, StringComparison.OrdinalIgnoreCase) >= 0 && i.Activate != null)
                ?? list.FirstOrDefault(i => i.Text.IndexOf(t, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        // Activates what shows text (button, tappable label/view, toolbar item, tab, list row, context action).
        // Returns null when done, else why not.
        public static string Tap(Application app, string text)
        {
            var item = Find(Draw(app).Items, text);
            if (item == null) return "nothing on screen shows \"" + text + "\"";
            if (item.Activate == null) return "\"" + item.Text + "\" cannot be tapped";
            item.Activate();
            return null;
        }

        // What the host's gestures land on: the element of the list row that shows text (null: no row shows it), and the
        // elements on the current page that are not hidden, top to bottom.
        public static Element Row(Application app, string text) => Find(Draw(app).Items.Where(i => i.IsRow), text)?.Element;

        public static IEnumerable<Element> Visible(Application app)
        {
            var page = CurrentPage(app);
            bool Shown(Element e) { for (; e != null && e != page; e = e.Parent) if (e is VisualElement v && !v.IsVisible) return false; return true; }
            return page == null ? Enumerable.Empty<Element>() : page.Descendants().Where(Shown).ToList();
        }

        // Taps a list row (selects the item) whose text contains text.
        public static string Select(Application app, string text)
        {
            var item = Find(Draw(app).Items.Where(i => i.IsRow), text);
            if (item == null) return "no list item shows \"" + text + "\"";
            item.Activate?.Invoke();
            return null;
        }

        // Sets a field's text. field: placeholder, the label before it, AutomationId, StyleId, x:Name, or its number (1 = first field).
        public static string Type(Application app, string field, string text, bool submit = false)
        {
            var inputs = Draw(app).Inputs;
            var f = field.Trim();
            bool Is(string s) => s != null && string.Equals(s.Trim().TrimEnd(':'), f, StringComparison.OrdinalIgnoreCase);
            var target = inputs.FirstOrDefault(i => i.Element is InputView iv && Is(Clean(iv.Placeholder)))
                ?? inputs.FirstOrDefault(i => Is(i.Element.AutomationId) || Is(i.Element.StyleId) || Is(NameOf(i.Element)))
                ?? inputs.FirstOrDefault(i => Is(i.Label))
                ?? inputs.FirstOrDefault(i => i.Element is InputView iv && Clean(iv.Placeholder)?.IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0)
                ?? inputs.FirstOrDefault(i => i.Label?.IndexOf(f, StringComparison.OrdinalIgnoreCase) >= 0)
                ?? (int.TryParse(f, out var n) && n >= 1 && n <= inputs.Count ? inputs[n - 1] : null);
            if (target == null) return "no field \"" + field + "\" on screen (fields: " + string.Join(", ", inputs.Select(Describe)) + ")";
            if (target.Element is VisualElement ve && !ve.IsEnabled) return "field \"" + field + "\" is disabled";
            try
            {
                (target.Element as VisualElement)?.Focus();
                target.Set(text);
                if (submit) target.Submit?.Invoke();
                (target.Element as VisualElement)?.Unfocus();
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException) { return e.Message; }
            return null;
        }

        static string Describe(InputTarget i)
            => (i.Element as InputView)?.Placeholder ?? i.Label ?? i.Element.AutomationId ?? NameOf(i.Element) ?? i.Element.GetType().Name;

        static string NameOf(Element element)
        {
            for (Element e = element; e != null; e = e.Parent)
                if (NameScope.GetNameScope(e) is NameScope scope)
                {
                    var name = scope.NameOf(element);
                    if (name != null) return name;
                }
            return null;
        }

        // Hardware back: the page handles it (OnBackButtonPressed), else the modal or navigation page pops.
        // Returns false when nothing handled it (Android would leave the app).
        public static bool Back(Application app)
        {
            var top = app?.ModalStack.LastOrDefault() ?? app?.MainPage;
            return top != null && top.SendBackButtonPressed();
        }
    }
}
