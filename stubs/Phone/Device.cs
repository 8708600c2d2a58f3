// Stand-in for the phone (no Android here): starts the app's own MainActivity on a device data folder, and acts
// on its screen as a user would, one command a line (see the table in shared/PLAN.md). Every command runs on the
// app's UI thread; the screen is printed once that thread and the work it started are idle.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Platform = Xamarin.Forms.Platform.Android.Platform;

namespace Phone
{
    public class Device
    {
        private SymeMex.Droid.MainActivity activity;
        private bool sleeping;
        private int shownUris;
        private int shownErrors;

        /// <summary>How long a command waits for the app to be idle before the screen is printed.</summary>
        public TimeSpan IdleTimeout { get; set; } = TimeSpan.FromSeconds(10);

        /// <summary>The app was closed (quit, or back on its first page).</summary>
        public bool Stopped { get; private set; }

        /// <summary>Starts the app on the data folder DIR (created if missing) and returns the screen.</summary>
        public string Start(string dataDir)
        {
            Android.App.Application.SetDataFolder(dataDir);
            lock (Forms.OpenedUris)
            {
                shownUris = Forms.OpenedUris.Count;
            }
            lock (UiThread.Errors)
            {
                shownErrors = UiThread.Errors.Count;
            }
            UiThread.Invoke(() =>
            {
                activity = new SymeMex.Droid.MainActivity();
                activity.PerformCreate(null);
                activity.PerformStart();
                activity.PerformResume();
            });
            return Show();
        }

        /// <summary>Runs one command line and returns the screen after it (an error line first when it failed).</summary>
        public string Command(string line)
        {
            line = line.Trim();
            string error;
            try
            {
                error = Run(line);
            }
            catch (Exception ex)
            {
                error = ex.GetType().Name + ": " + ex.Message;
            }
            string screen = Show();
            return error == null ? screen : "[error] " + error + "\n" + screen;
        }

        /// <summary>Waits up to the given seconds until the screen shows the text; returns the screen.</summary>
        public string WaitFor(string text, double seconds)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            string screen = Show();
            while (!screen.Contains(text) && DateTime.UtcNow < until)
            {
                Thread.Sleep(200);
                screen = Show();
            }
            return screen;
        }

        /// <summary>Closes the app: it sleeps and its activity is destroyed.</summary>
        public void Stop()
        {
            if (activity != null && !Stopped)
            {
                UiThread.Invoke(() =>
                {
                    if (!sleeping)
                    {
                        activity.PerformPause();
                        activity.PerformStop();
                    }
                    activity.PerformDestroy();
                });
            }
            Stopped = true;
        }

        private string Show()
        {
            UiThread.WaitIdle(IdleTimeout);
            string text = null;
            UiThread.Invoke(() =>
            {
                var lines = new List<string>();
                lock (Forms.OpenedUris)
                {
                    lines.AddRange(Forms.OpenedUris.Skip(shownUris).Select(u => "[browser] " + u));
                    shownUris = Forms.OpenedUris.Count;
                }
                lock (UiThread.Errors)
                {
                    lines.AddRange(UiThread.Errors.Skip(shownErrors).Select(e => "[crash] " + e.GetType().Name + ": " + e.Message));
                    shownErrors = UiThread.Errors.Count;
                }
                if (Stopped)
                    lines.Add("(the app is closed)");
                else if (sleeping)
                    lines.Add("(the app is in the background)");
                else
                    lines.Add(new Screen().ToString());
                text = string.Join("\n", lines);
            });
            return text;
        }

        private string Run(string line)
        {
            int space = line.IndexOf(' ');
            string command = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            if (Stopped && command != "screen" && command != "quit")
            {
                return "the app is closed";
            }
            switch (command)
            {
                case "screen":
                    return null;
                case "wait":
                    if (!double.TryParse(rest, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double seconds))
                        return "wait SECONDS";
                    Thread.Sleep(TimeSpan.FromSeconds(seconds));
                    return null;
                case "quit":
                    Stop();
                    return null;
                case "offline":
                case "online":
                    Android.Net.ConnectivityManager.Connected = command == "online";
                    return null;
                case "sleep":
                    if (sleeping) return "the app is already in the background";
                    UiThread.Invoke(() => { activity.PerformPause(); activity.PerformStop(); });
                    sleeping = true;
                    return null;
                case "resume":
                    if (!sleeping) return "the app is not in the background";
                    sleeping = false;
                    // Coming back from the background runs only start and resume here, unlike
                    // Android, which runs the activity's onRestart before onStart when a stopped
                    // activity returns to the screen.
                    UiThread.Invoke(() => { activity.PerformStart(); activity.PerformResume(); });
                    return null;
            }
            if (sleeping)
            {
                return "the app is in the background (resume first)";
            }
            string error = null;
            UiThread.Invoke(() => error = OnScreen(command, rest));
            if (activity.IsFinishing)
            {
                Stop();
            }
            return error;
        }

        /// <summary>Commands that act on what is on screen; runs on the UI thread.</summary>
        private string OnScreen(string command, string rest)
        {
            var items = new Screen().Items;
            switch (command)
            {
                case "tap":
                {
                    var item = items.FirstOrDefault(i => (i.Tap != null || i.Kind == "webbutton") && i.Matches(rest))
                        ?? items.FirstOrDefault(i => i.Tap != null && i.MatchesRow(rest));
                    if (item == null) return "nothing to tap named " + rest;
                    if (item.Element is VisualElement v && !v.IsEnabled) return rest + " is disabled";
                    if (item.Kind == "webbutton") return WebButton(item);
                    item.Tap();
                    return null;
                }
                case "type":
                {
                    var (item, text) = Named(items, rest, "entry", "editor");
                    if (item == null) return "no entry named " + rest;
                    if (!((VisualElement)item.Element).IsEnabled) return item.Name + " is disabled";
                    ((InputView)item.Element).Text = text;
                    return null;
                }
                case "toggle":
                {
                    var item = items.FirstOrDefault(i => (i.Kind == "switch" || i.Kind == "checkbox") && i.Name == rest);
                    if (item == null) return "no switch named " + rest;
                    if (!((VisualElement)item.Element).IsEnabled) return rest + " is disabled";
                    if (item.Element is Switch sw) sw.IsToggled = !sw.IsToggled;
                    else ((CheckBox)item.Element).IsChecked = !((CheckBox)item.Element).IsChecked;
                    return null;
                }
                case "pick":
                {
                    var (item, value) = Named(items, rest, "picker", "date");
                    if (item == null) return "no picker named " + rest;
                    if (item.Element is DatePicker date)
                    {
                        if (!DateTime.TryParse(value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var day)) return "not a date: " + value;
                        date.Date = day;
                        return null;
                    }
                    var picker = (Picker)item.Element;
                    var choices = picker.ItemsSource != null ? picker.ItemsSource.Cast<object>().Select(o => o?.ToString()).ToList() : picker.Items.ToList();
                    int index = choices.IndexOf(value);
                    if (index < 0) return value + " is not a choice of " + item.Name;
                    picker.SelectedIndex = index;
                    return null;
                }
                case "answer":
                    return Platform.AnswerDialog(rest) ? null : "no alert button " + rest;
                case "back":
                    if (Platform.Dialogs.Count > 0)
                        Platform.AnswerDialog(null);
                    else
                        activity.OnBackPressed();
                    return null;
                case "link":
                {
                    var item = items.FirstOrDefault(i => i.Kind == "link" && (i.Text == rest || i.Field.Href == rest));
                    if (item == null) return "no link " + rest;
                    return Follow(item, item.Field.Href);
                }
                case "fill":
                {
                    var web = items.FirstOrDefault(i => i.Page != null);
                    if (web == null) return "no web page on screen";
                    var name = web.Page.Fields.Select(f => f.Name).Where(n => n != null && (rest == n || rest.StartsWith(n + " "))).OrderByDescending(n => n.Length).FirstOrDefault();
                    if (name == null) return "no input named " + rest;
                    string value = rest.Substring(name.Length).Trim();
                    web.Web?.Touch();
                    if (!web.Page.Fill(name, value)) return value + " is not a value of " + name;
                    // What the user types goes into the page itself, where the page's and the app's scripts read it.
                    web.Web?.EvaluateJavascript("(function(n, v) { var es = document.getElementsByName(n); for (var i = 0; i < es.length; i++) { var e = es[i]; " +
                        "if (e.type == 'radio' || e.type == 'checkbox') { if (e.value == v) e.checked = true; } else if (e.type != 'submit' && e.type != 'button') e.value = v; } })(" +
                        System.Text.Json.JsonSerializer.Serialize(name) + ", " + System.Text.Json.JsonSerializer.Serialize(value) + ")", null);
                    return null;
                }
                case "submit":
                {
                    var web = items.FirstOrDefault(i => i.Page != null);
                    if (web == null || web.Page.FormAction == null) return "no form on screen";
                    var button = rest.Length == 0 ? null : items.FirstOrDefault(i => i.Kind == "webbutton" && i.Field.Type == "submit" && i.Matches(rest));
                    if (rest.Length > 0 && button == null) return "no submit button " + rest;
                    return Follow(web, web.Page.SubmitUrl(button?.Field));
                }
                case "js":
                {
                    var web = items.FirstOrDefault(i => i.Web != null);
                    if (web == null) return "no app web page on screen";
                    web.Web.CallJavascriptInterface("jsBridge", "invokeAction", rest);
                    return null;
                }
                default:
                    return "unknown command " + command;
            }
        }

        /// <summary>The item whose name is the longest start of the arguments, and the rest after it.</summary>
        private static (Item, string) Named(List<Item> items, string args, params string[] kinds)
        {
            var item = items.Where(i => kinds.Contains(i.Kind) && i.Name != null && (args == i.Name || args.StartsWith(i.Name + " ")))
                .OrderByDescending(i => i.Name.Length).FirstOrDefault();
            return item == null ? (null, null) : (item, args.Substring(item.Name.Length).Trim());
        }

        private static string WebButton(Item item)
        {
            if (item.Field.Type == "submit")
            {
                return Follow(item, item.Page.SubmitUrl(item.Field));
            }
            var script = item.Page.Script(item.Field);
            if (script == null) return "the button " + item.Text + " does nothing";
            if (item.Web == null) return "no script bridge on this page";
            item.Web.Touch();
            item.Web.CallJavascriptInterface(script.Value.Bridge, script.Value.Method, script.Value.Argument);
            return null;
        }

        /// <summary>Goes to a URL from the page as the web view would: the app's web view client decides.</summary>
        private static string Follow(Item item, string url)
        {
            if (item.Web != null)
            {
                item.Web.Touch();
                item.Web.FollowLink(url);
                return null;
            }
            var web = item.FormsWeb;
            string basis = (web.Source as HtmlWebViewSource)?.BaseUrl ?? (web.Source as UrlWebViewSource)?.Url;
            string full = basis != null && Uri.TryCreate(new Uri(basis), url, out var u) ? u.ToString() : url;
            var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, web.Source, full);
            ((IWebViewController)web).SendNavigating(args);
            if (!args.Cancel)
            {
                web.Source = new UrlWebViewSource { Url = full };
            }
            return null;
        }
    }
}
