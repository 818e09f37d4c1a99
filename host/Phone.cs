// The console host's phone: starts the app as the phone's launcher does, shows the current page as text, and passes
// the user's taps and typing to it. The tests drive the app through the same class.
using Booking_Delivery_App;
using Booking_Delivery_App.Helper;
using dotMorten.Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ZXing.Net.Mobile.Forms;

namespace Host
{
    /// <summary>
    /// Runs the app inside this process and drives it by text commands. Start resets App's statics
    /// and builds the App. Do parses one command and runs it on the UI context captured at Start,
    /// then settles the loop and returns Screen. Find, FindTappable and Named turn names into
    /// elements of the current page, and Screen and Describe render that page as text.
    /// </summary>
    public sealed class Phone
    {
        /// <summary>
        /// Set once in Start, after App's statics have been reset.
        /// </summary>
        public App App { get; private set; }

        // server: the company's registration server; dataDir: where the phone keeps its preferences and database
        public static Phone Start(string server, string dataDir)
        {
            if (server != null) Constants.serviceURL = server.EndsWith("/") ? server : server + "/";
            if (dataDir != null)
            {
                System.IO.Directory.CreateDirectory(dataDir);
                // Turns a relative dataDir into an absolute path. It is set before Forms.Init and
                // new App() run, so anything they read from the environment afterwards sees it.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", System.IO.Path.GetFullPath(dataDir));
            }
            UiLoop.Install();
            // Hud.Shown is static, so clearing it keeps an overlay left by an earlier phone in
            // this process off the first Screen.
            Platform.Hud.Shown = null;
            Forms.Init(typeof(Platform.Hud).Assembly);
            var phone = new Phone { ui = SynchronizationContext.Current };
            // a started phone is a new process: App's statics (session, selections, the open database) as before any App ran
            var statics = typeof(App).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly);
            // The first Start snapshots every static field of App that is neither const nor
            // readonly. Each later Start restores that snapshot, except that a value that is a
            // list is replaced by a new empty list of the same type. Items added during an earlier
            // run therefore don't carry over.
            if (fresh == null) fresh = statics.ToDictionary(f => f, f => f.GetValue(null));
            else foreach (var f in fresh) f.Key.SetValue(null, f.Value is IList list ? Activator.CreateInstance(list.GetType()) : f.Value);
            // App is created only after its statics are reset, so its constructor sees them as on
            // the first start.
            phone.App = new App();
            // Runs the work the constructor queued and collects its errors, so the first Screen
            // shows the settled page.
            phone.Settle();
            return phone;
        }

        /// <summary>
        /// Static, so it is shared by every Phone in the process. It stays null until the first
        /// Start.
        /// </summary>
        static Dictionary<FieldInfo, object> fresh;

        /// <summary>
        /// Filled by Settle as "TypeName: message". Screen prints these entries once and then
        /// clears them.
        /// </summary>
        public List<string> Errors { get; } = new List<string>();
        /// <summary>
        /// Initialised when the Phone is created, so URIs opened before this phone existed are
        /// never reported.
        /// </summary>
        int urisShown = Device.OpenedUris.Count;

        // the phone's UI thread: the user's actions run on it, whichever thread passes them on
        SynchronizationContext ui;

        /// <summary>
        /// Drains the UI loop, then moves its errors here. Clearing UiLoop.Errors keeps each error
        /// from being reported twice.
        /// </summary>
        void Settle()
        {
            UiLoop.RunUntilIdle();
            foreach (var e in UiLoop.Errors) Errors.Add(e.GetType().Name + ": " + e.Message);
            UiLoop.Errors.Clear();
        }

        // the page the user sees: an open popup, else the shown page of the main page
        public Page CurrentPage
        {
            get
            {
                var popups = PopupNavigation.Instance.PopupStack;
                // The last entry of PopupStack is the topmost popup.
                return popups.Count > 0 ? popups[popups.Count - 1] : Shown(Application.Current.MainPage);
            }
        }

        /// <summary>
        /// Follows containers down to the page actually on screen. A NavigationPage gives its
        /// current page. A MasterDetailPage gives its Master while the menu is presented, else its
        /// Detail. The recursion matters: with the menu closed, MainPage resolves to Detail, which
        /// is a NavigationPage, which resolves to its top page. A TabbedPage is returned as itself.
        /// </summary>
        static Page Shown(Page page)
        {
            switch (page)
            {
                case NavigationPage nav: return Shown(nav.CurrentPage);
                case MasterDetailPage md: return md.IsPresented ? Shown(md.Master) : Shown(md.Detail);
                default: return page;
            }
        }

        // runs one command line; returns what the phone shows afterwards
        public string Do(string line)
        {
            // Splits off only the first word, so "type Email a b" gives verb "type" and rest
            // "Email a b". Only the verb is lowercased.
            var parts = line.Trim().Split(new[] { ' ' }, 2);
            string verb = parts[0].ToLowerInvariant(), rest = parts.Length > 1 ? parts[1].Trim() : "";
            // Makes the caller's thread use the phone's UI context, so any await started by the
            // command resumes on the UI loop.
            SynchronizationContext.SetSynchronizationContext(ui);
            try
            {
                Run(verb, rest);
            }
            catch (Exception e) when (e is InvalidOperationException || e is ArgumentException || e is FormatException || e is InvalidCastException)
            {
                // Only the four exception types in the filter become a "??" reply; any other
                // exception reaches the caller. Settle still runs, so work queued before the
                // failure completes and shows up.
                Settle();
                return "?? " + e.Message + "\n" + Screen();
            }
            Settle();
            return Screen();
        }

        void Run(string verb, string rest)
        {
            // "Email a b" gives name "Email" and text "a b". For tap, scroll, refresh, menu and
            // tab, the whole rest is used instead.
            string name = FirstWord(rest), text = AfterFirstWord(rest);
            switch (verb)
            {
                case "type":
                    var target = Find(name);
                    // Focus, then set the text, then Unfocus, so the control's focus and unfocus
                    // handlers run as they would for a user.
                    if (target is AutoSuggestBox box) { box.Focus(); box.SendUserInput(text); box.Unfocus(); }
                    else if (target is InputView input) { input.Focus(); input.Text = text; input.Unfocus(); }
                    else throw new InvalidOperationException(name + " takes no typing");
                    break;
                case "tap": Tap(FindTappable(rest)); break;
                // A name that resolves to a different kind of control throws InvalidCastException
                // here, which Do reports as "??".
                case "pick": Pick((Picker)Find(name), text); break;
                // Accepts only the invariant yyyy-MM-dd form; any other form throws
                // FormatException.
                case "date": ((DatePicker)Find(name)).Date = DateTime.ParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture); break;
                case "item":
                    var list = (ListView)Find(name);
                    // Item numbers are 1-based over ItemsSource. An out-of-range number throws
                    // ArgumentOutOfRangeException, which Do catches as an ArgumentException.
                    list.SendItemTapped(Items(list.ItemsSource)[int.Parse(text) - 1]);
                    break;
                case "scroll":
                    var scrolled = (ListView)Find(rest);
                    var items = Items(scrolled.ItemsSource);
                    // Raises ItemAppearing for the last item, as reaching the end of the list
                    // would. An empty list does nothing.
                    if (items.Count > 0) scrolled.SendItemAppearing(items[items.Count - 1]);
                    break;
                case "refresh": ((ListView)Find(rest)).SendRefresh(); break;
                case "suggest":
                    var suggest = (AutoSuggestBox)Find(name);
                    // Uses the same 1-based numbering that Describe prints for the suggestions.
                    suggest.SendSuggestionChosen(Items(suggest.ItemsSource)[int.Parse(text) - 1]);
                    break;
                case "menu":
                    var md = Application.Current.MainPage as MasterDetailPage ?? throw new InvalidOperationException("no menu here");
                    // Opens the menu first, as the user would before choosing.
                    md.IsPresented = true;
                    var menu = Elements(md.Master).OfType<ListView>().First();
                    // Picks the first item whose Title property equals rest exactly. If none
                    // matches, First throws InvalidOperationException, which Do reports.
                    menu.SendItemTapped(Items(menu.ItemsSource).First(i => Equals(Value(i, "Title"), rest)));
                    break;
                case "tab":
                    // Prefers the nearest TabbedPage above the current page. Falls back to the
                    // current page itself when it is the TabbedPage.
                    var tabs = Ancestors(CurrentPage).OfType<TabbedPage>().FirstOrDefault() ?? CurrentPage as TabbedPage
                        ?? throw new InvalidOperationException("no tabs here");
                    tabs.CurrentPage = tabs.Children.First(p => p.Title == rest);
                    break;
                case "back":
                    // PopAsync is not awaited here; the Settle in Do runs its continuation.
                    if (PopupNavigation.Instance.PopupStack.Count > 0) PopupNavigation.Instance.PopAsync();
                    else CurrentPage.SendBackButtonPressed();
                    break;
                case "scan":
                    // Uses a full-page scanner if one is shown, else the first scanner view on the
                    // page. rest is passed as the scanned text.
                    if (CurrentPage is ZXingScannerPage scanner) scanner.SendScanResult(rest);
                    else (Elements(CurrentPage).OfType<ZXingScannerView>().FirstOrDefault() ?? throw new InvalidOperationException("no scanner open")).SendScanResult(rest);
                    break;
                case "photo": Answer("photo", rest); break;
                case "answer": Answer(null, rest); break;
                default: throw new InvalidOperationException("unknown command " + verb);
            }
        }

        static void Answer(string kind, string text)
        {
            // Takes the first open prompt, in Prompt.Open order, whose Kind matches; a null kind
            // matches any prompt.
            var prompt = Prompt.Open.FirstOrDefault(p => kind == null || p.Kind == kind) ?? throw new InvalidOperationException("nothing to answer");
            prompt.Answer(text);
        }

        /// <summary>
        /// Controls that handle their own tap get their own action. CheckBox and Switch toggle,
        /// while RadioButton only becomes checked. Anything else walks up its parents to the first
        /// View with a TapGestureRecognizer, so tapping a Label inside a tile fires the tile's
        /// recognizer. Only the first recognizer of that View is fired.
        /// </summary>
        static void Tap(Element e)
        {
            switch (e)
            {
                case Button b: b.SendClicked(); return;
                case ImageButton ib: ib.SendClicked(); return;
                case MenuItem mi: mi.Activate(); return;
                case RadioButton r: r.IsChecked = true; return;
                case CheckBox c: c.IsChecked = !c.IsChecked; return;
                case Switch s: s.IsToggled = !s.IsToggled; return;
            }
            for (var v = e; v != null; v = v.Parent)
                if (v is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                {
                    tap.SendTapped(view);
                    return;
                }
            throw new InvalidOperationException("nothing to tap at " + e.StyleId);
        }

        static void Pick(Picker picker, string text)
        {
            // A bound ItemsSource takes precedence over the picker's Items strings.
            var items = Items(picker.ItemsSource ?? (IEnumerable)picker.Items);
            // Matches on the displayed text, as Describe prints it.
            int index = items.FindIndex(i => Display(picker, i) == text);
            // a list the app fills from a background task (printer discovery) may not hold the item yet: the user waits
            for (var until = DateTime.UtcNow.AddSeconds(10); index < 0 && !int.TryParse(text, out _) && DateTime.UtcNow < until; )
            {
                Thread.Sleep(10);
                UiLoop.RunUntilIdle();
                items = Items(picker.ItemsSource ?? (IEnumerable)picker.Items);
                index = items.FindIndex(i => Display(picker, i) == text);
            }
            // Numeric text that matches no displayed item is a 1-based position, so "2" selects
            // index 1. Text that never matches and is not a number makes int.Parse throw
            // FormatException.
            picker.SelectedIndex = index >= 0 ? index : int.Parse(text) - 1;
        }

        // "NAME", "NAME N" (the N-th element of that name, e.g. in list rows), or a button / toolbar item / tile text
        Element FindTappable(string key)
        {
            // Rules are tried in order. First an exact name from Named. Then "NAME N", the N-th
            // element with StyleId NAME, so "Delete 2" gives the second "Delete". Then a MenuItem
            // or Button whose Text equals the whole key, then a Label with that text.
            var all = Elements(CurrentPage).ToList();
            var named = Named().Where(x => x.name == key).Select(x => x.e).ToList();
            if (named.Count > 0) return named[0];
            int n = 1;
            string name = key;
            // The trailing number is split off only after the whole key failed as a name, so a
            // name containing a space still matches first.
            if (key.Contains(' ') && int.TryParse(key.Substring(key.LastIndexOf(' ') + 1), out int index)) { n = index; name = key.Substring(0, key.LastIndexOf(' ')); }
            named = all.Where(e => e.StyleId == name).ToList();
            // If fewer than N elements carry that name, the text rules below are tried with the
            // whole key.
            if (named.Count >= n) return named[n - 1];
            return all.FirstOrDefault(e => e is MenuItem m && m.Text == key || e is Button b && b.Text == key)
                ?? all.FirstOrDefault(e => e is Label l && l.Text == key)
                ?? throw new InvalidOperationException("no element " + key);
        }

        // a name is an x:Name, Kind#n for the n-th unnamed control of that kind on the page, or NAME:n for the n-th of that name (list rows)
        Element Find(string name)
        {
            int at = name.LastIndexOf(':');
            // at > 0 requires a non-empty prefix, so "Row:3" means the third element whose StyleId
            // is "Row".
            if (at > 0 && int.TryParse(name.Substring(at + 1), out var n))
                return Elements(CurrentPage).Where(e => e.StyleId == name.Substring(0, at)).Skip(n - 1).FirstOrDefault() ?? throw new InvalidOperationException("no element " + name);
            // An unmatched name leaves a default tuple whose element is null, which leads to the
            // throw.
            return Named().FirstOrDefault(x => x.name == name).e ?? throw new InvalidOperationException("no element " + name);
        }

        // the visible elements of the current page with their names: the x:Name, else Kind#n (n-th unnamed of that kind)
        IEnumerable<(Element e, string name)> Named()
        {
            // Counts are kept per runtime type and only for unnamed elements, and they restart on
            // each call. With two unnamed Entry controls around a named one, the unnamed ones are
            // Entry#1 and Entry#2. Hiding an element renumbers the later elements of its kind.
            var counts = new Dictionary<Type, int>();
            foreach (var e in Elements(CurrentPage))
            {
                if (e.StyleId != null) { yield return (e, e.StyleId); continue; }
                counts[e.GetType()] = counts.TryGetValue(e.GetType(), out int c) ? c + 1 : 1;
                yield return (e, e.GetType().Name + "#" + counts[e.GetType()]);
            }
        }

        static IEnumerable<Element> Ancestors(Element e)
        {
            // Yields the nearest parent first and excludes e itself.
            for (var p = e.Parent; p != null; p = p.Parent) yield return p;
        }

        // the visible elements of a page, in order; a tabbed page shows its current tab
        static IEnumerable<Element> Elements(Element root)
        {
            // A hidden element hides its whole subtree.
            if (root is VisualElement ve && !ve.IsVisible) yield break;
            yield return root;
            // A TabbedPage contributes its toolbar items and then only its current tab, so
            // elements of other tabs can't be found or tapped.
            IEnumerable<Element> children = root is TabbedPage tp ? tp.ToolbarItems.Cast<Element>().Concat(new[] { (Element)tp.CurrentPage }) : root.LogicalChildren;
            foreach (var child in children.Where(c => c != null))
                foreach (var e in Elements(child)) yield return e;
        }

        /// <summary>
        /// Copies the items, so later changes to the source don't alter the returned list. A null
        /// source gives an empty list.
        /// </summary>
        static List<object> Items(IEnumerable source) => source == null ? new List<object>() : source.Cast<object>().ToList();

        /// <summary>
        /// Follows a dotted path of public properties by reflection, for example "Customer.Name". A
        /// null value or a missing property at any step gives null.
        /// </summary>
        static object Value(object item, string path)
        {
            foreach (var step in path.Split('.'))
                item = item?.GetType().GetProperty(step)?.GetValue(item);
            return item;
        }

        static string Display(Picker picker, object item) =>
            picker.ItemDisplayBinding is Binding b && !string.IsNullOrEmpty(b.Path) && b.Path != "." ? Value(item, b.Path)?.ToString() : item?.ToString();

        // what the phone shows: page title, named controls, tiles, list rows, toolbar, open alerts
        public string Screen()
        {
            var page = CurrentPage;
            var sb = new StringBuilder();
            // Adds "tab of" when the page sits directly in a TabbedPage.
            sb.AppendLine("== " + (page.Title ?? "") + " [" + page.GetType().Name + "]" + (page.Parent is TabbedPage t ? " tab of " + t.GetType().Name : ""));
            if (Ancestors(page).OfType<TabbedPage>().FirstOrDefault() is TabbedPage tabbed)
                sb.AppendLine("  tabs: " + string.Join(" | ", tabbed.Children.Select(c => c == tabbed.CurrentPage ? "*" + c.Title : c.Title)));
            foreach (var (e, name) in Named())
            {
                string line = Describe(e, name);
                if (line != null) sb.AppendLine("  " + line);
            }
            // Prints only URIs opened since the last Screen, then moves the mark so each URI is
            // shown once.
            foreach (var u in Device.OpenedUris.Skip(urisShown).ToList()) sb.AppendLine("  opened: " + u); urisShown = Device.OpenedUris.Count;
            if (Platform.Hud.Shown != null) sb.AppendLine("  (overlay: " + Platform.Hud.Shown + ")");
            foreach (var p in Prompt.Open)
                sb.AppendLine("  ! " + p.Kind + ": " + p.Title + (p.Message != null ? " - " + p.Message : "") + " [" + string.Join(" / ", p.Buttons) + "]");
            foreach (var err in Errors) sb.AppendLine("  !! " + err);
            // Clearing here means each collected error appears in exactly one Screen.
            Errors.Clear();
            return sb.ToString();
        }

        static string Describe(Element e, string name)
        {
            // Toolbar items, lists and charts are described before the cell check, so they are
            // shown even inside a ViewCell.
            switch (e)
            {
                case ToolbarItem tb: return "toolbar [" + tb.Text + "]";
                case ListView list:
                    // Rows are numbered from 1, matching the "item" command.
                    var rows = list.TemplatedItems.Select((c, i) => "    " + (i + 1) + ". " + string.Join(" | ", Texts(c))).ToList();
                    return "list " + name + " (" + rows.Count + " rows)" + (rows.Count > 0 ? "\n" + string.Join("\n", rows) : "");
                case ItemsView items:
                    return "list " + name + " (" + items.TemplatedItems.Count + " rows)" + string.Concat(items.TemplatedItems.Select((v, i) => "\n    " + (i + 1) + ". " + string.Join(" | ", Texts(v))));
                case Microcharts.Forms.ChartView chart:
                    // A missing chart or missing entries gives an empty listing.
                    return "Chart " + name + ": " + string.Join("  ", chart.Chart?.Entries?.Select(x => x.Label + " " + x.Value + " (" + x.ValueLabel + ")") ?? new string[0]);
            }
            // Elements inside a cell return null because their text is already printed in the rows
            // of their list.
            if (e.Parent is ViewCell || Ancestors(e).Any(a => a is ViewCell)) return null;
            switch (e)
            {
                // Unnamed labels are left out.
                case Label l when e.StyleId != null: return "Label " + name + ": " + LabelText(l);
                case Button b: return "Button " + name + " [" + b.Text + "]" + (b.IsEnabled ? "" : " (disabled)");
                case AutoSuggestBox s:
                    // Numbered from 1, matching the "suggest" command. DisplayMemberPath selects
                    // the property shown.
                    var sugg = Items(s.ItemsSource).Select((i, n) => (n + 1) + ". " + (s.DisplayMemberPath != null ? Value(i, s.DisplayMemberPath) : i)).ToList();
                    return "Suggest " + name + ": \"" + s.Text + "\"" + (sugg.Count > 0 ? "  suggestions: " + string.Join("  ", sugg) : "");
                // The placeholder is shown only while the Entry is empty.
                case InputView i: return "Entry " + name + ": \"" + i.Text + "\"" + (string.IsNullOrEmpty(i.Text) && e is Entry en && en.Placeholder != null ? " (" + en.Placeholder + ")" : "");
                // Shows the selection, or the Title in brackets when nothing is selected, followed
                // by every option.
                case Picker p: return "Picker " + name + ": " + (p.SelectedItem != null ? Display(p, p.SelectedItem) : "(" + p.Title + ")") + "  of " + string.Join(", ", Items(p.ItemsSource ?? (IEnumerable)p.Items).Select(x => Display(p, x)));
                case DatePicker d: return "Date " + name + ": " + d.Date.ToString("yyyy-MM-dd");
                case Switch sw: return "Switch " + name + ": " + (sw.IsToggled ? "on" : "off");
                case CheckBox c: return "Check " + name + ": " + (c.IsChecked ? "[x]" : "[ ]");
                case RadioButton r: return "Radio " + name + ": " + (r.IsChecked ? "(o) " : "( ) ") + r.Content;
                // Any other view with a tap recognizer is listed as a Tile, with the texts of its
                // subtree.
                case View v when v.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    return "Tile " + name + " [" + string.Join(" ", Texts(v)) + "]";
            }
            return null;
        }

        /// <summary>
        /// For formatted text, the spans are concatenated.
        /// </summary>
        static string LabelText(Label l) => l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text;

        /// <summary>
        /// Includes root itself. Buttons are bracketed, check boxes shown as [x] or [ ], and null
        /// or empty texts are dropped.
        /// </summary>
        static IEnumerable<string> Texts(Element root) =>
            Elements(root).Select(e => e is Label l ? LabelText(l) : e is Button b ? "[" + b.Text + "]" : e is CheckBox c ? (c.IsChecked ? "[x]" : "[ ]") : e is InputView iv ? iv.Text : null).Where(s => !string.IsNullOrEmpty(s));

        /// <summary>
        /// An empty string gives "".
        /// </summary>
        static string FirstWord(string s) => s.Split(' ')[0];
        /// <summary>
        /// Everything after the first space, so "a b c" gives "b c". A string without a space gives
        /// "".
        /// </summary>
        static string AfterFirstWord(string s) => s.Contains(' ') ? s.Substring(s.IndexOf(' ') + 1) : "";
    }
}
