// Stand-in for Mono.Android's Android.Webkit: a WebView that keeps the page it was given (URL, HTML, base URL)
// and the app's clients and script bridges, so the phone stand-in can show the page and act in it.
//
// Members the phone uses (all on WebView):
//   Url, BaseUrl, Html         the page loaded last (LoadUrl: file:// pages are read from disk; LoadDataWithBaseURL);
//                              Html is the page as the app's scripts left it
//   ResolveUrl(href)           a link's href made absolute against BaseUrl/Url
//   FollowLink(href)           follow a link or a GET form's URL as the browser would: the app's
//                              WebViewClient.ShouldOverrideUrlLoading decides; when it does not take it, the page loads
//   FormGetUrl(action, fields) the URL a browser builds for a GET form sent by the clicked button
//   CallJavascriptInterface(name, method, args)
//                              page script calls name.method(args...): the bridge's [Export(method)] method
//                              (or the method of that name) that has [JavascriptInterface]; string args are passed
//                              as string or Java.Lang.String as the method wants; returns its result as text
//   Touch()                    a finger on the page (OnTouchEvent)
//
// Scripts (EvaluateJavascript, LoadUrl("javascript:...")) run on the page's DOM (AngleSharp, JavaScript by Jint);
// a click on a form's submit button sends the form (FormGetUrl, FollowLink); an error is logged as the console's
// and the script stops.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Scripting;
using Android.Runtime;
using Android.Util;

namespace Android.Webkit
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptInterfaceAttribute : Attribute { }

    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public interface IWebResourceRequest
    {
        Android.Net.Uri Url { get; }

        string Method { get; }

        bool IsForMainFrame { get; }

        bool HasGesture { get; }
    }

    internal sealed class WebResourceRequest : IWebResourceRequest
    {
        internal WebResourceRequest(string url) { Url = Android.Net.Uri.Parse(url); }

        public Android.Net.Uri Url { get; }

        public string Method => "GET";

        public bool IsForMainFrame => true;

        public bool HasGesture => true;
    }

    public class ConsoleMessage : Java.Lang.Object
    {
        public ConsoleMessage(string message, string sourceId, int lineNumber)
        {
            Message = message;
            SourceId = sourceId;
            LineNumber = lineNumber;
        }

        public string Message { get; }

        public string SourceId { get; }

        public int LineNumber { get; }
    }

    public static class GeolocationPermissions
    {
        public interface ICallback
        {
            void Invoke(string origin, bool allow, bool retain);
        }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
        {
            return ShouldOverrideUrlLoading(view, request.Url.ToString());
        }

        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;

        public virtual void OnPageFinished(WebView view, string url) { }
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public virtual bool OnConsoleMessage(ConsoleMessage consoleMessage) => false;

        public virtual void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback)
        {
            callback.Invoke(origin, false, false);
        }
    }

    /// <summary>The view's settings; kept as set.</summary>
    public class WebSettings : Java.Lang.Object
    {
        public enum PluginState
        {
            On = 0,
            OnDemand = 1,
            Off = 2
        }

        public bool JavaScriptEnabled { get; set; }
        public bool LoadsImagesAutomatically { get; set; } = true;
        public string DefaultTextEncodingName { get; set; } = "UTF-8";
        public bool UseWideViewPort { get; set; }
        public bool JavaScriptCanOpenWindowsAutomatically { get; set; }
        public bool DatabaseEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; } = true;

        public void SetGeolocationEnabled(bool flag) { }

        public void SetGeolocationDatabasePath(string databasePath) { }

        public void SetSupportZoom(bool support) { }

        public void SetPluginState(PluginState state) { }
    }

    public class WebView : Android.Views.ViewGroup
    {
        private readonly Dictionary<string, Java.Lang.Object> bridges = new Dictionary<string, Java.Lang.Object>();

        public WebView(Context context) : base(context) { }

        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public WebView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        protected WebView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public WebSettings Settings { get; } = new WebSettings();

        public string Url { get; private set; }

        public string BaseUrl { get; private set; }

        public string Html { get; private set; }

        public WebViewClient WebViewClient { get; private set; }

        public WebChromeClient WebChromeClient { get; private set; }

        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;

        public void SetWebChromeClient(WebChromeClient client) => WebChromeClient = client;

        public void AddJavascriptInterface(Java.Lang.Object obj, string name) => bridges[name] = obj;

        public void RemoveJavascriptInterface(string name) => bridges.Remove(name);

        public void ClearHistory() { }

        public void ClearFormData() { }

        public void ClearCache(bool includeDiskFiles) { }

        /// <summary>Loads a page by URL; a file:// page is read from the device's files.</summary>
        public virtual void LoadUrl(string url)
        {
            if (url.StartsWith("javascript:", StringComparison.Ordinal))
            {
                EvaluateJavascript(System.Uri.UnescapeDataString(url.Substring("javascript:".Length)), null);
                return;
            }
            Show(url, url, ReadFileUrl(url));
            loadedByUrl = true;
        }

        /// <summary>The text of a file:// page on the device; null for another URL or a missing file.</summary>
        public static string ReadFileUrl(string url)
        {
            if (!url.StartsWith("file://", StringComparison.Ordinal))
            {
                return null;
            }
            string path = System.Uri.UnescapeDataString(url.Substring("file://".Length));
            int cut = path.IndexOfAny(new[] { '?', '#' });
            if (cut >= 0)
            {
                path = path.Substring(0, cut);
            }
            return System.IO.File.Exists(path) ? System.IO.File.ReadAllText(path) : null;
        }

        private bool loadedByUrl;

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            Show(string.IsNullOrEmpty(historyUrl) ? baseUrl : historyUrl, baseUrl, data);
        }

        public void LoadData(string data, string mimeType, string encoding) => Show(null, null, data);

        public void Reload()
        {
            if (loadedByUrl)
            {
                LoadUrl(Url);
            }
        }

        private static readonly JsScriptingService Scripting = new JsScriptingService();

        private IDocument page;

        /// <summary>Runs the script on the page; the callback gets its result as JSON.</summary>
        public void EvaluateJavascript(string script, IValueCallback resultCallback)
        {
            string result = "null";
            if (page == null)
            {
                page = BrowsingContext.New(Configuration.Default.WithCss().With(Scripting))
                    .OpenAsync(r => r.Content(Html ?? "").Address(BaseUrl ?? Url ?? "about:blank")).Result;
                page.AddEventListener(EventNames.Click, (sender, ev) => Clicked(ev));
            }
            var document = page;
            string before = Shown(document);
            var engine = Scripting.GetOrCreateJint(document);
            try
            {
                var value = engine.Evaluate(script);
                var json = new Jint.Native.Json.JsonSerializer(engine).Serialize(value, Jint.Native.JsValue.Undefined, Jint.Native.JsValue.Undefined);
                result = json is Jint.Native.JsString ? json.ToString() : "null";
            }
            catch (Exception ex)
            {
                var message = new ConsoleMessage("Uncaught " + ex.Message, Url, (ex as Jint.Runtime.JavaScriptException)?.Location.Start.Line ?? 0);
                if (WebChromeClient?.OnConsoleMessage(message) != true)
                {
                    Console.Error.WriteLine("[ERROR:CONSOLE(" + message.LineNumber + ")] \"" + message.Message + "\", source: " + message.SourceId);
                }
            }
            string after = Shown(document);
            if (document == page && after != before)
            {
                Html = after;
            }
            resultCallback?.OnReceiveValue(new Java.Lang.String(result));
        }

        /// <summary>The page's HTML with the inputs' current values and choices written into it, as the screen shows them.</summary>
        private static string Shown(IDocument document)
        {
            foreach (var input in document.QuerySelectorAll("input").OfType<IHtmlInputElement>())
            {
                if (input.Type == "radio" || input.Type == "checkbox")
                {
                    if (input.IsChecked) input.SetAttribute("checked", ""); else input.RemoveAttribute("checked");
                }
                else if ((input.GetAttribute("value") ?? "") != input.Value)
                {
                    input.SetAttribute("value", input.Value);
                }
            }
            foreach (var text in document.QuerySelectorAll("textarea").OfType<IHtmlTextAreaElement>().Where(t => t.TextContent != t.Value))
            {
                text.TextContent = text.Value;
            }
            foreach (var option in document.QuerySelectorAll("option").OfType<IHtmlOptionElement>())
            {
                if (option.IsSelected) option.SetAttribute("selected", ""); else option.RemoveAttribute("selected");
            }
            return document.ToHtml();
        }

        /// <summary>A click on a form's submit button sends the form as the browser would.</summary>
        private void Clicked(AngleSharp.Dom.Events.Event ev)
        {
            var target = ev.OriginalTarget;
            var form = (target as IHtmlInputElement)?.Form ?? (target as IHtmlButtonElement)?.Form;
            string type = (target as IHtmlInputElement)?.Type ?? (target as IHtmlButtonElement)?.Type;
            if (form == null || (type != "submit" && type != "image"))
            {
                return;
            }
            ev.Cancel();
            var fields = form.Elements.Select(e => (
                Type: (e as IHtmlInputElement)?.Type ?? (e as IHtmlButtonElement)?.Type ?? e.LocalName,
                Name: e.GetAttribute("name"),
                Value: e is IHtmlInputElement i ? (i.Type == "radio" || i.Type == "checkbox" ? i.GetAttribute("value") : i.Value)
                    : e is IHtmlButtonElement b ? b.Value : e is IHtmlSelectElement s ? s.Value : (e as IHtmlTextAreaElement)?.Value,
                Checked: (e as IHtmlInputElement)?.IsChecked ?? false,
                Clicked: e == target));
            FollowLink(FormGetUrl(form.GetAttribute("action"), fields));
        }

        /// <summary>The URL a browser goes to when a form is sent with GET: the action without its query, then its fields
        /// in order (a checked radio or checkbox, a submit button only when it was clicked).</summary>
        public static string FormGetUrl(string action, IEnumerable<(string Type, string Name, string Value, bool Checked, bool Clicked)> fields)
        {
            var pairs = new List<string>();
            foreach (var f in fields.Where(f => !string.IsNullOrEmpty(f.Name)))
            {
                switch (f.Type)
                {
                    case "submit":
                    case "button":
                    case "reset":
                        if (f.Clicked && f.Type == "submit") pairs.Add(Pair(f.Name, f.Value ?? ""));
                        break;
                    case "radio":
                    case "checkbox":
                        if (f.Checked) pairs.Add(Pair(f.Name, f.Value ?? "on"));
                        break;
                    default:
                        pairs.Add(Pair(f.Name, f.Value ?? ""));
                        break;
                }
            }
            action = action ?? "";
            int cut = action.IndexOfAny(new[] { '?', '#' });
            if (cut >= 0) action = action.Substring(0, cut);
            return action + "?" + string.Join("&", pairs);
        }

        private static string Pair(string name, string value) => System.Net.WebUtility.UrlEncode(name) + "=" + System.Net.WebUtility.UrlEncode(value);

        private void Show(string url, string baseUrl, string html)
        {
            page = null;
            loadedByUrl = false;
            Url = url;
            BaseUrl = baseUrl;
            Html = html;
            WebViewClient?.OnPageFinished(this, url);
        }

        public string ResolveUrl(string href)
        {
            string basis = BaseUrl ?? Url;
            if (basis != null && System.Uri.TryCreate(basis, UriKind.Absolute, out var baseUri)
                && System.Uri.TryCreate(baseUri, href, out var full))
            {
                // Keep the query as written: the app splits the URL on '?' itself.
                int q = href.IndexOf('?');
                string target = full.GetLeftPart(UriPartial.Path);
                return q >= 0 ? target + href.Substring(q) : target;
            }
            return href;
        }

        /// <summary>Follows a link (or a GET form's URL) as a tap would: the app's client may take it;
        /// otherwise the page loads. Returns true when the app's client took it.</summary>
        public bool FollowLink(string href)
        {
            string url = ResolveUrl(href);
            if (WebViewClient != null && WebViewClient.ShouldOverrideUrlLoading(this, new WebResourceRequest(url)))
            {
                return true;
            }
            LoadUrl(url);
            return false;
        }

        /// <summary>A finger on the page.</summary>
        public bool Touch() => OnTouchEvent(new Android.Views.MotionEvent(0, 0));

        /// <summary>Page script calls name.method(args) on a bridge object; the result comes back as text.</summary>
        public string CallJavascriptInterface(string name, string method, params string[] args)
        {
            if (!bridges.TryGetValue(name, out var bridge))
            {
                throw new InvalidOperationException("No script bridge named " + name);
            }
            var target = bridge.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.GetCustomAttribute<JavascriptInterfaceAttribute>() != null)
                .FirstOrDefault(m => (m.GetCustomAttribute<Java.Interop.ExportAttribute>()?.Name ?? m.Name) == method && m.GetParameters().Length == args.Length);
            if (target == null)
            {
                throw new InvalidOperationException("No script method " + name + "." + method + " taking " + args.Length + " argument(s)");
            }
            var parameters = target.GetParameters();
            var values = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                values[i] = parameters[i].ParameterType == typeof(Java.Lang.String) ? (args[i] == null ? null : new Java.Lang.String(args[i])) : (object)args[i];
            }
            try
            {
                return target.Invoke(bridge, values)?.ToString();
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }
    }
}
