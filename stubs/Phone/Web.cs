// Stand-in for the phone's browser engine: reads a web view's HTML into the lines the phone shows (text, links,
// form inputs and buttons), keeps what the user fills in, and builds a GET form's URL as a browser does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Phone
{
    /// <summary>A form input, button or link of a page.</summary>
    internal sealed class WebField
    {
        public string Type;
        public string Name;
        public string Id;
        public string Value;
        public bool Checked;
        public string Label;
        public string Href;
        public string OnClick;
        public List<string> Options = new List<string>();
    }

    /// <summary>A page as the phone shows it: lines in order, each a text line or a field.</summary>
    internal sealed class WebPage
    {
        /// <summary>
        /// Tags are matched one by one with a regular expression and no document tree is built, so
        /// unclosed or misnested tags are not repaired as a browser's parser would repair them.
        /// </summary>
        private static readonly Regex Token = new Regex(@"<!--.*?-->|<![^>]*>|<(/?)([a-zA-Z0-9]+)([^>]*)>|([^<]+)", RegexOptions.Singleline);
        private static readonly Regex Attribute = new Regex(@"([a-zA-Z_:\-]+)\s*(?:=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+)))?");
        private static readonly HashSet<string> Blocks = new HashSet<string> { "p", "br", "div", "h1", "h2", "h3", "h4", "h5", "h6", "li", "tr", "form", "table", "ul", "ol", "hr", "section", "header", "footer" };

        /// <summary>A signature pad's picture (a 1 x 1 PNG) for toDataURL().</summary>
        private const string SignatureDataUrl = "data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==";

        public readonly List<object> Lines = new List<object>();
        public readonly List<WebField> Fields = new List<WebField>();
        public string FormAction;

        public WebPage(string html)
        {
            var text = new StringBuilder();
            WebField link = null, select = null, textarea = null;
            string skipUntil = null;
            var choiceIds = new HashSet<string>(Regex.Matches(html ?? "", @"<input[^>]*type\s*=\s*[""']?(radio|checkbox)[^>]*>", RegexOptions.IgnoreCase)
                .Cast<Match>().Select(m => Attributes(m.Value).TryGetValue("id", out var id) ? id : null).Where(id => id != null));
            bool inChoiceLabel = false;

            void Flush()
            {
                string line = Collapse(text.ToString());
                if (line.Length > 0)
                {
                    Lines.Add(line);
                }
                text.Clear();
            }

            foreach (Match m in Token.Matches(html ?? ""))
            {
                if (m.Groups[4].Success)
                {
                    string s = WebUtility.HtmlDecode(m.Groups[4].Value);
                    // Text inside a label bound to a radio or checkbox is dropped, and the choice
                    // shows its value (or "on") instead of the label a browser would show.
                    if (skipUntil != null || inChoiceLabel) continue;
                    if (link != null) link.Label += s;
                    else if (textarea != null) textarea.Value += s;
                    else if (select != null) { }
                    else text.Append(s);
                    continue;
                }
                if (!m.Groups[2].Success) continue;
                bool close = m.Groups[1].Value == "/";
                string tag = m.Groups[2].Value.ToLowerInvariant();
                if (skipUntil != null)
                {
                    if (close && tag == skipUntil) skipUntil = null;
                    continue;
                }
                var attrs = Attributes(m.Groups[3].Value);
                string Attr(string name) => attrs.TryGetValue(name, out var v) ? v : null;
                switch (tag)
                {
                    case "head":
                    case "script":
                    case "style":
                    case "title":
                        // The content of these elements is skipped, so no script ever runs, unlike
                        // in a browser.
                        if (!close) skipUntil = tag;
                        continue;
                    case "a":
                        if (!close && Attr("href") != null)
                        {
                            Flush();
                            link = new WebField { Href = Attr("href"), Label = "" };
                        }
                        else if (close && link != null)
                        {
                            link.Label = Collapse(link.Label);
                            Lines.Add(link);
                            link = null;
                        }
                        continue;
                    case "label":
                        inChoiceLabel = !close && Attr("for") != null && choiceIds.Contains(Attr("for"));
                        continue;
                    case "form":
                        // Only the action is read and the method attribute is ignored, so
                        // SubmitUrl builds a GET URL even for a form a browser would POST.
                        if (!close) FormAction = Attr("action") ?? "";
                        break;
                    case "input":
                        Flush();
                        var input = new WebField { Type = (Attr("type") ?? "text").ToLowerInvariant(), Name = Attr("name"), Id = Attr("id"), Value = Attr("value"), Checked = attrs.ContainsKey("checked"), OnClick = Attr("onclick") };
                        if (input.Type == "radio" || input.Type == "checkbox")
                        {
                            input.Label = input.Value ?? "on";
                        }
                        Fields.Add(input);
                        if (input.Type != "hidden") Lines.Add(input);
                        continue;
                    case "button":
                        if (!close)
                        {
                            Flush();
                            var button = new WebField { Type = (Attr("type") ?? "submit").ToLowerInvariant(), Name = Attr("name"), Id = Attr("id"), Value = Attr("value") ?? "", OnClick = Attr("onclick") };
                            Fields.Add(button);
                            Lines.Add(button);
                            link = button;
                            button.Label = "";
                        }
                        else if (link != null)
                        {
                            link.Label = Collapse(link.Label);
                            link = null;
                        }
                        continue;
                    case "select":
                        if (!close)
                        {
                            Flush();
                            select = new WebField { Type = "select", Name = Attr("name"), Id = Attr("id") };
                            Fields.Add(select);
                            Lines.Add(select);
                        }
                        else select = null;
                        continue;
                    case "option":
                        if (!close && select != null)
                        {
                            int at = m.Index + m.Length;
                            int end = html.IndexOf('<', at);
                            string label = WebUtility.HtmlDecode(end < 0 ? html.Substring(at) : html.Substring(at, end - at)).Trim();
                            string value = Attr("value") ?? label;
                            select.Options.Add(value);
                            if (select.Value == null || attrs.ContainsKey("selected")) select.Value = value;
                        }
                        continue;
                    case "textarea":
                        if (!close)
                        {
                            Flush();
                            textarea = new WebField { Type = "textarea", Name = Attr("name"), Id = Attr("id"), Value = "" };
                            Fields.Add(textarea);
                            Lines.Add(textarea);
                        }
                        else textarea = null;
                        continue;
                }
                if (Blocks.Contains(tag)) Flush();
                else text.Append(' ');
            }
            Flush();
        }

        private static Dictionary<string, string> Attributes(string text)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (Match a in Attribute.Matches(text))
            {
                string value = a.Groups[2].Success ? a.Groups[2].Value : a.Groups[3].Success ? a.Groups[3].Value : a.Groups[4].Success ? a.Groups[4].Value : "";
                result[a.Groups[1].Value] = WebUtility.HtmlDecode(value);
            }
            return result;
        }

        /// <summary>The line the phone shows for a field, or null for a text line.</summary>
        public static string Show(WebField f)
        {
            switch (f.Type)
            {
                case null: return "[link] " + f.Label;
                case "submit":
                case "button":
                case "reset": return "[button] " + ButtonText(f);
                case "radio":
                case "checkbox": return "[" + f.Type + " " + f.Name + "] " + f.Label + (f.Checked ? " (checked)" : "");
                case "select": return "[select " + f.Name + "] " + f.Value + "  {" + string.Join(", ", f.Options) + "}";
                default: return "[input " + f.Name + "] " + f.Value;
            }
        }

        private static string Collapse(string text) => Regex.Replace(text, @"\s+", " ").Trim();

        public static string ButtonText(WebField f) => string.IsNullOrEmpty(f.Label) ? f.Value : f.Label;

        /// <summary>Sets the input NAME: a text input or select takes the value, a radio or checkbox with that value is checked.</summary>
        public bool Fill(string name, string value)
        {
            var fields = Fields.Where(f => f.Name == name).ToList();
            var choice = fields.FirstOrDefault(f => (f.Type == "radio" || f.Type == "checkbox") && f.Value == value);
            if (choice != null)
            {
                if (choice.Type == "radio")
                {
                    fields.ForEach(f => f.Checked = false);
                }
                choice.Checked = true;
                return true;
            }
            var input = fields.FirstOrDefault(f => f.Type != "radio" && f.Type != "checkbox" && f.Type != "submit" && f.Type != "button");
            if (input == null || (input.Type == "select" && !input.Options.Contains(value)))
            {
                return false;
            }
            input.Value = value;
            return true;
        }

        /// <summary>The URL a browser goes to when the form is sent with GET by the submit button given (or the first).</summary>
        public string SubmitUrl(WebField submitter)
        {
            submitter = submitter ?? Fields.FirstOrDefault(f => f.Type == "submit");
            return Android.Webkit.WebView.FormGetUrl(FormAction, Fields.Select(f => (f.Type, f.Name, f.Value, f.Checked, f == submitter)));
        }

        /// <summary>Page script of an onclick "bridge.method(expr)": the bridge, the method and the argument it evaluates to.</summary>
        public (string Bridge, string Method, string Argument)? Script(WebField f)
        {
            // Only an onclick that is a single call on a named object is understood, with quoted
            // strings, this.id, this.value and getElementById(...).property joined by +; any other
            // script gives null, where a browser runs any JavaScript.
            var call = Regex.Match(f.OnClick ?? "", @"^\s*(\w+)\.(\w+)\((.*)\)\s*;?\s*$", RegexOptions.Singleline);
            if (!call.Success)
            {
                return null;
            }
            var argument = new StringBuilder();
            foreach (Match term in Regex.Matches(call.Groups[3].Value, @"'[^']*'|""[^""]*""|[^+]+"))
            {
                string t = term.Value.Trim();
                if (t.Length == 0) continue;
                var byId = Regex.Match(t, @"document\.getElementById\(['""]([^'""]*)['""]\)\.(\w+)");
                if (t[0] == '\'' || t[0] == '"') argument.Append(t, 1, t.Length - 2);
                else if (t == "this.id") argument.Append(f.Id);
                else if (t == "this.value") argument.Append(f.Value);
                else if (byId.Success && byId.Groups[2].Value == "toDataURL") argument.Append(SignatureDataUrl);
                else if (byId.Success) argument.Append(Fields.FirstOrDefault(x => x.Id == byId.Groups[1].Value)?.Value);
                else argument.Append(t);
            }
            return (call.Groups[1].Value, call.Groups[2].Value, argument.ToString());
        }
    }
}
