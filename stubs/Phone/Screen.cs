// Stand-in for the phone's screen: walks what the app shows (the top page of Application.Current.MainPage and its
// modal stack, Rg popups and alerts on top) into text lines, one element a line, and the items a command can act
// on. Runs on the UI thread.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Platform = Xamarin.Forms.Platform.Android.Platform;

namespace Phone
{
    /// <summary>Something on screen: its line and what a command does with it.</summary>
    internal sealed class Item
    {
        public string Kind;
        public string Name;
        public string Text;
        public string Line;
        public Action Tap;
        public Element Element;
        public WebPage Page;
        public WebField Field;
        public Android.Webkit.WebView Web;
        public WebView FormsWeb;

        public bool Matches(string what) => what == Name || what == Text || (Text != null && Text.Trim() == what);

        /// <summary>A list row named by its text without the marks its images add, e.g. "(HasPartials)".</summary>
        public bool MatchesRow(string what) => Kind == "row" && Text != null && System.Text.RegularExpressions.Regex.Replace(Text, @"\s*\([^)]*\)", "").Trim() == what;
    }

    internal sealed class Screen
    {
        private static readonly ConditionalWeakTable<object, Tuple<string, WebPage>> pages = new ConditionalWeakTable<object, Tuple<string, WebPage>>();
        private readonly Dictionary<Element, string> names = new Dictionary<Element, string>();

        public string Title;
        public readonly List<Item> Items = new List<Item>();

        public Screen()
        {
            var top = Platform.TopPage;
            if (top == null)
            {
                Title = "(no page)";
                return;
            }
            var page = top;
            while (Platform.VisibleChildren(page).OfType<Page>().LastOrDefault() is Page inner)
            {
                page = inner;
            }
            Title = string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title;
            CollectNames(top);
            foreach (var tool in page.ToolbarItems.Where(t => t.IsEnabled))
            {
                Add(new Item { Kind = "toolbar", Text = tool.Text, Tap = () => ((IMenuItemController)tool).Activate() });
            }
            Walk(top);
            foreach (var popup in Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack)
            {
                Add(new Item { Line = "-- popup " + (popup.Title ?? popup.GetType().Name) + " --" });
                CollectNames(popup);
                Walk(popup);
            }
            foreach (var dialog in Platform.Dialogs)
            {
                if (dialog is AlertArguments alert)
                {
                    Add(new Item { Line = "-- alert" + (string.IsNullOrEmpty(alert.Title) ? "" : " " + alert.Title) + " --" });
                    Add(new Item { Kind = "label", Text = alert.Message });
                    foreach (var b in new[] { alert.Accept, alert.Cancel }.Where(b => b != null))
                    {
                        Add(new Item { Kind = "answer", Text = b });
                    }
                }
                else if (dialog is ActionSheetArguments sheet)
                {
                    Add(new Item { Line = "-- action sheet" + (string.IsNullOrEmpty(sheet.Title) ? "" : " " + sheet.Title) + " --" });
                    foreach (var b in (sheet.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { sheet.Destruction, sheet.Cancel }).Where(b => b != null))
                    {
                        Add(new Item { Kind = "answer", Text = b });
                    }
                }
            }
        }

        public override string ToString()
        {
            return "== " + Title + " ==\n" + string.Join("\n", Items.Select(i => i.Line));
        }

        private void Add(Item item)
        {
            if (item.Line == null)
            {
                item.Line = "[" + item.Kind + (item.Name != null ? " " + item.Name : "") + "]" + (string.IsNullOrEmpty(item.Text) ? "" : " " + item.Text);
                if (item.Element is VisualElement v && !v.IsEnabled)
                {
                    item.Line += "  (disabled)";
                }
            }
            Items.Add(item);
        }

        /// <summary>x:Name of the elements: the fields the XAML compiler generated in the app's pages and views.</summary>
        private void CollectNames(Element root)
        {
            foreach (var element in Platform.Tree(root))
            {
                for (var type = element.GetType(); type != null && type.Assembly != typeof(Element).Assembly; type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    {
                        if (typeof(Element).IsAssignableFrom(field.FieldType) && field.GetValue(element) is Element named && !names.ContainsKey(named))
                        {
                            names[named] = field.Name;
                        }
                    }
                }
            }
        }

        private string NameOf(Element e) => names.TryGetValue(e, out var n) ? n : null;

        private static bool Tappable(View v) => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        private static void SendTaps(View v)
        {
            foreach (var tap in v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
            {
                tap.SendTapped(v);
            }
        }

        /// <summary>The text a view shows: its labels' and buttons' text, and (in a row) the names of its visible images.</summary>
        private static string TextOf(Element root, bool images = false)
        {
            // A row's images appear as their file name in parentheses, where a phone draws the
            // picture.
            var parts = new List<string>();
            foreach (var e in Platform.Tree(root))
            {
                if (e is Label l && !string.IsNullOrWhiteSpace(l.Text)) parts.Add(l.Text.Trim());
                else if (e is Button b && !string.IsNullOrWhiteSpace(b.Text)) parts.Add(b.Text.Trim());
                else if (images && e is Image i && i.Source is FileImageSource file && !string.IsNullOrEmpty(file.File)) parts.Add("(" + System.IO.Path.GetFileNameWithoutExtension(file.File) + ")");
            }
            return string.Join(" ", parts);
        }

        private void Walk(Element element)
        {
            switch (element)
            {
                case Label label:
                    if (Tappable(label))
                        Add(new Item { Kind = "button", Name = NameOf(label), Text = label.Text, Element = label, Tap = () => SendTaps(label) });
                    else if (!string.IsNullOrWhiteSpace(label.Text))
                        Add(new Item { Kind = "label", Text = label.Text.Trim(), Element = label });
                    return;
                case Button button:
                    string shown = string.IsNullOrEmpty(button.Text) ? "[button " + NameOf(button) + "]" : "[button] " + button.Text;
                    Add(new Item { Kind = "button", Name = NameOf(button), Text = button.Text, Element = button, Tap = () => Click(button), Line = shown + (button.IsEnabled ? "" : "  (disabled)") });
                    return;
                case Entry entry:
                    Add(new Item { Kind = "entry", Name = NameOf(entry) ?? entry.Placeholder, Text = ShowEntry(entry.Text, entry.Placeholder, entry.IsPassword), Element = entry });
                    return;
                case Editor editor:
                    Add(new Item { Kind = "editor", Name = NameOf(editor) ?? editor.Placeholder, Text = ShowEntry(editor.Text, editor.Placeholder, false), Element = editor });
                    return;
                case Switch sw:
                    Add(new Item { Kind = "switch", Name = NameOf(sw), Text = sw.IsToggled ? "on" : "off", Element = sw });
                    return;
                case CheckBox box:
                    Add(new Item { Kind = "checkbox", Name = NameOf(box), Text = box.IsChecked ? "on" : "off", Element = box });
                    return;
                case Picker picker:
                    Add(new Item { Kind = "picker", Name = NameOf(picker) ?? picker.Title, Text = (picker.SelectedItem ?? (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : ""))?.ToString(), Element = picker });
                    return;
                case DatePicker date:
                    Add(new Item { Kind = "date", Name = NameOf(date), Text = date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), Element = date });
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning) Add(new Item { Kind = "busy", Name = NameOf(busy), Element = busy });
                    return;
                case ProgressBar progress:
                    Add(new Item { Kind = "progress", Name = NameOf(progress), Text = Math.Round(progress.Progress * 100) + "%", Element = progress });
                    return;
                case ListView list:
                    var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                    for (int i = 0; i < rows.Count; i++)
                    {
                        var cell = rows[i];
                        int index = i;
                        string text = cell is ViewCell vc ? TextOf(vc.View, true) : cell is TextCell tc ? (tc.Text + " " + tc.Detail).Trim() : cell.ToString();
                        Add(new Item { Kind = "row", Text = text, Element = list, Tap = () => list.NotifyRowTapped(index, cell) });
                        // Tappable labels and images in a row (e.g. Manage Partials' open, submit and delete) are tapped by text or file.
                        foreach (var v in (cell is ViewCell inCell ? Platform.Tree(inCell.View) : Enumerable.Empty<Element>()).OfType<View>().Where(Tappable))
                            Add(new Item { Kind = "button", Name = NameOf(v), Text = v is Image im ? (im.Source as FileImageSource)?.File : TextOf(v), Element = v, Tap = () => SendTaps(v) });
                    }
                    return;
                case Xamarin.Forms.DataGrid.DataGrid grid:
                    Add(new Item { Kind = "header", Name = NameOf(grid), Text = string.Join(" | ", grid.Columns.Select(c => c.Title)), Element = grid });
                    foreach (var cells in grid.GetRows())
                        Add(new Item { Kind = "row", Text = string.Join(" | ", cells), Element = grid });
                    return;
                case SymeMex.UI.HybridWebView hybrid:
                    var control = (Platform.GetRenderer(hybrid) as SymeMex.UI.HybridWebViewRenderer)?.Control;
                    if (control != null) AddWeb(control, control.Html, null);
                    return;
                case WebView web:
                    AddWeb(web, Html(web.Source), web);
                    return;
                case Image image:
                    if (Tappable(image))
                        Add(new Item { Kind = "button", Name = NameOf(image), Text = (image.Source as FileImageSource)?.File, Element = image, Tap = () => SendTaps(image) });
                    return;
                case View view when Tappable(view):
                    Add(new Item { Kind = "button", Name = NameOf(view), Text = TextOf(view), Element = view, Tap = () => SendTaps(view) });
                    return;
            }
            foreach (var child in Platform.VisibleChildren(element))
            {
                Walk(child);
            }
        }

        private static string ShowEntry(string text, string placeholder, bool password)
        {
            if (string.IsNullOrEmpty(text))
                return string.IsNullOrEmpty(placeholder) ? "" : "(" + placeholder + ")";
            return password ? new string('*', text.Length) : text;
        }

        /// <summary>A button is clicked through its renderer's native button when it has one, as a finger would.</summary>
        private static void Click(Button button)
        {
            if (Platform.GetRenderer(button) is Xamarin.Forms.Platform.Android.ButtonRenderer renderer && renderer.Control != null)
                renderer.Control.PerformClick();
            else
                ((IButtonController)button).SendClicked();
        }

        private static string Html(WebViewSource source)
        {
            switch (source)
            {
                case HtmlWebViewSource html:
                    return html.Html;
                case UrlWebViewSource url when url.Url != null && url.Url.StartsWith("file://", StringComparison.Ordinal):
                    return Android.Webkit.WebView.ReadFileUrl(url.Url);
                // A URL that is not a file URL is never fetched: the view shows only the URL as a
                // paragraph, where an Android WebView would load that page.
                case UrlWebViewSource url:
                    return "<p>" + url.Url + "</p>";
                default:
                    return null;
            }
        }

        private void AddWeb(object view, string html, WebView formsWeb)
        {
            if (!pages.TryGetValue(view, out var known) || !ReferenceEquals(known.Item1, html))
            {
                known = Tuple.Create(html, new WebPage(html));
                pages.AddOrUpdate(view, known);
            }
            var page = known.Item2;
            foreach (var line in page.Lines)
            {
                if (line is WebField f)
                {
                    string kind = f.Type == null ? "link" : f.Type == "submit" || f.Type == "button" || f.Type == "reset" ? "webbutton" : "input";
                    Add(new Item { Kind = kind, Name = f.Name, Text = f.Type == null ? f.Label : WebPage.ButtonText(f), Line = WebPage.Show(f), Page = page, Field = f, Web = view as Android.Webkit.WebView, FormsWeb = formsWeb });
                }
                else
                {
                    Add(new Item { Line = "[text] " + line, Kind = "text", Text = (string)line });
                }
            }
        }
    }
}
