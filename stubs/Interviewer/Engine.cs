// Stand-in for the native survey engine (Interviewer) whose calls the structs in the app's src/WebServer describe:
// it turns a survey file into HTML pages and the answers into a response text block.
//
// Survey file (.msf): UTF-8 text, one statement a line; blank lines and lines starting with # are skipped.
//   title: Customer survey          title shown on every page
//   siteid: yes                     ask for a site id before the first page
//   closeafter: yes                 close the survey after a submit (otherwise a new response starts)
//   autorecord: yes                 record the whole interview
//   timeout: 90                     the survey's own idle timeout in seconds (0 = none)
//   autosubmit: 30                  submit the last page after this many idle seconds (0 = off)
//   submitincomplete: yes           a timed-out response is submitted as it stands
//   alert: a@b.com|Subject|Body     e-mail alert sent with each response; {q1} becomes the answer to q1
//   page                            starts a new page (the first page needs none)
//   q1 text Your name?              a question: id (a letter, then letters and digits), kind, text
//   q2 choice Rating?|Good|Bad      the choices follow the text, each after a |
//   q4 photo Site photo|small       kinds: text, choice, number, photo, signature, audio; a photo may name its
//                                   size (small, medium, large, original)
//   An id ending in * must be answered ("q1* text Your name?"); a number must be a number.
//
// Pages are HTML forms sent with GET. The query of the URL (after '?') is the target the app hands back to
// ContinueSurvey: the page's answers plus next=... or submit=... from the form's button, or target=back, save or
// reset from a link. Media buttons call jsBridge.invokeAction(id) with the ids the app parses
// (fileupload_photo_small_q4, fileupload_audio_q6, signaturesave_<data url>_q5).
// The interview state (page, answers, record id, site id, start) is a URL-encoded string (m_InterviewerData out,
// m_RawData in). EndSurvey gives the response block in m_TextFile:
//   <ENCRYPT><DATA>***START SURVEY DATA***, then Survey, RecordId, SiteId, Interviewer, Started, Ended, Status and
//   one "id: answer" line per question.
// Strings handed out stay valid until the next call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;

namespace Interviewer
{
    /// <summary>Navigation codes returned by the calls (the values of the app's WebServer.InterviewerCodes).</summary>
    public static class Codes
    {
        public const int Back = 20000, Reset = 20001, Next = 20002, Close = 20003, Save = 20004, Error = 20007,
            SystemId = 20011, FileNotFound = 20015, NotASurveyFile = 20017, Redraw = 20024;
    }

    struct SurveyData
    {
        [MarshalAs(UnmanagedType.SysUInt)] public IntPtr FileName;
        [MarshalAs(UnmanagedType.SysUInt)] public IntPtr Response;
        [MarshalAs(UnmanagedType.SysUInt)] public IntPtr InterviewerData;
        [MarshalAs(UnmanagedType.SysUInt)] public IntPtr RawData;
        [MarshalAs(UnmanagedType.SysUInt)] public IntPtr UserId;
        [MarshalAs(UnmanagedType.SysUInt)] public IntPtr SiteId;
        [MarshalAs(UnmanagedType.SysUInt)] public IntPtr Password;
        [MarshalAs(UnmanagedType.SysUInt)] public IntPtr PanelData;
        [MarshalAs(UnmanagedType.I4)] public int FmsFlags;
        [MarshalAs(UnmanagedType.I4)] public int ForcedSubmit;
        [MarshalAs(UnmanagedType.I4)] public int AutoSubmitTimeout;
        [MarshalAs(UnmanagedType.I4)] public int UseSurveySettings;
    }

    struct SurveyResult
    {
        [MarshalAs(UnmanagedType.SysUInt)] public IntPtr Html;
        [MarshalAs(UnmanagedType.SysUInt)] public IntPtr Message;
        [MarshalAs(UnmanagedType.SysUInt)] public IntPtr InterviewerData;
        [MarshalAs(UnmanagedType.SysUInt)] public IntPtr RecordId;
        [MarshalAs(UnmanagedType.I4)] public int AutoRecord;
        [MarshalAs(UnmanagedType.I4)] public int VNumber;
        [MarshalAs(UnmanagedType.I4)] public int NumUploadQuestions;
        [MarshalAs(UnmanagedType.I4)] public int Ok;
        [MarshalAs(UnmanagedType.I4)] public int CloseAfter;
        [MarshalAs(UnmanagedType.I4)] public int CurrentPage;
        [MarshalAs(UnmanagedType.I4)] public int NumPages;
        [MarshalAs(UnmanagedType.I4)] public int SubmitIncomplete;
        [MarshalAs(UnmanagedType.I4)] public int AutoSubmit;
        [MarshalAs(UnmanagedType.I4)] public int AutoSubmitTimeout;
        [MarshalAs(UnmanagedType.I4)] public int ResetTimeout;
    }

    struct EndSurveyResult
    {
        [MarshalAs(UnmanagedType.SysUInt)] public IntPtr EmailMsg;
        [MarshalAs(UnmanagedType.SysUInt)] public IntPtr RdfData;
        [MarshalAs(UnmanagedType.SysUInt)] public IntPtr SeededData;
        [MarshalAs(UnmanagedType.SysUInt)] public IntPtr PanelData;
        [MarshalAs(UnmanagedType.SysUInt)] public IntPtr TextFile;
        [MarshalAs(UnmanagedType.I4)] public int NumEmailAlerts;
        [MarshalAs(UnmanagedType.SysUInt)] public IntPtr EmailAlerts;
    }

    struct EmailAlert
    {
        [MarshalAs(UnmanagedType.SysUInt)] public IntPtr Address;
        [MarshalAs(UnmanagedType.SysUInt)] public IntPtr Subject;
        [MarshalAs(UnmanagedType.SysUInt)] public IntPtr Body;
        [MarshalAs(UnmanagedType.Bool)] public bool IsHtml;
    }

    class Question
    {
        public string Id, Kind, Text;
        public string[] Choices = new string[0];
        public bool Required;
    }

    class Survey
    {
        public string Title = string.Empty;
        public bool SiteId, CloseAfter, AutoRecord, SubmitIncomplete;
        public int Timeout, AutoSubmit;
        public List<string[]> Alerts = new List<string[]>();
        public List<List<Question>> Pages = new List<List<Question>>();

        public IEnumerable<Question> Questions => Pages.SelectMany(p => p);

        public static Survey Load(string path)
        {
            Survey survey = new Survey();
            List<Question> page = new List<Question>();
            survey.Pages.Add(page);
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (line.ToLowerInvariant() == "page")
                {
                    if (page.Count > 0)
                        survey.Pages.Add(page = new List<Question>());
                    continue;
                }
                int colon = line.IndexOf(':');
                string key = colon > 0 ? line.Substring(0, colon).Trim().ToLowerInvariant() : string.Empty;
                string value = colon > 0 ? line.Substring(colon + 1).Trim() : string.Empty;
                bool yes = value.ToLowerInvariant() == "yes";
                switch (key)
                {
                    case "title": survey.Title = value; continue;
                    case "siteid": survey.SiteId = yes; continue;
                    case "closeafter": survey.CloseAfter = yes; continue;
                    case "autorecord": survey.AutoRecord = yes; continue;
                    case "submitincomplete": survey.SubmitIncomplete = yes; continue;
                    case "timeout": int.TryParse(value, out survey.Timeout); continue;
                    case "autosubmit": int.TryParse(value, out survey.AutoSubmit); continue;
                    case "alert": survey.Alerts.Add(value.Split('|')); continue;
                }
                string[] words = line.Split(new[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length < 3)
                    throw new InvalidDataException("Not a question: " + line);
                string[] parts = words[2].Split('|');
                Question q = new Question { Id = words[0].TrimEnd('*'), Required = words[0].EndsWith("*"), Kind = words[1].ToLowerInvariant(), Text = parts[0].Trim() };
                q.Choices = parts.Skip(1).Select(c => c.Trim()).ToArray();
                page.Add(q);
            }
            if (!survey.Questions.Any())
                throw new InvalidDataException("No questions in " + path);
            return survey;
        }
    }

    public static class Engine
    {
        static readonly object _lock = new object();
        static readonly List<IntPtr> _handedOut = new List<IntPtr>();

        /// <summary>Starts a new response: page one, or SystemId while the survey wants a site id it was not given.</summary>
        public static int StartSurvey(IntPtr pSurveyData, IntPtr pSurveyResult)
        {
            return Call(pSurveyData, pSurveyResult, (SurveyData data, Survey survey, ref SurveyResult result) =>
            {
                string site = Text(data.SiteId);
                if (survey.SiteId && string.IsNullOrWhiteSpace(site))
                    return Codes.SystemId;
                var state = new Dictionary<string, string>
                {
                    ["page"] = "1", ["rid"] = Guid.NewGuid().ToString(), ["site"] = site,
                    ["start"] = DateTime.Now.ToString("s", CultureInfo.InvariantCulture)
                };
                Show(survey, state, null, ref result);
                return Codes.Next;
            });
        }

        /// <summary>Takes the target of a page (its query) against the state in m_RawData.</summary>
        public static int ContinueSurvey(IntPtr pSurveyData, IntPtr pSurveyResult)
        {
            return Call(pSurveyData, pSurveyResult, (SurveyData data, Survey survey, ref SurveyResult result) =>
            {
                var state = Decode(Text(data.RawData));
                if (!state.ContainsKey("page"))
                    return Codes.Error;
                var target = Decode(Text(data.Response));
                int page = int.Parse(state["page"]);
                string action;
                target.TryGetValue("target", out action);

                switch (action)
                {
                    case "back":
                        state["page"] = Math.Max(1, page - 1).ToString();
                        Show(survey, state, null, ref result);
                        return Codes.Back;
                    case "save":
                        Show(survey, state, null, ref result);
                        return Codes.Save;
                    case "reset":
                        return Codes.Reset;
                }
                if (!target.ContainsKey("next") && !target.ContainsKey("submit"))
                {
                    Show(survey, state, null, ref result);
                    return Codes.Redraw;
                }
                string error = null;
                foreach (Question q in survey.Pages[page - 1])
                {
                    string value;
                    target.TryGetValue(q.Id, out value);
                    state["a." + q.Id] = value ?? string.Empty;
                    double number;
                    if (q.Required && string.IsNullOrWhiteSpace(value))
                        error = "Please answer: " + q.Text;
                    else if (q.Kind == "number" && !string.IsNullOrWhiteSpace(value) && !double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                        error = "Please enter a number: " + q.Text;
                }
                if (error != null)
                {
                    Show(survey, state, error, ref result);
                    return Codes.Redraw;
                }
                if (page >= survey.Pages.Count)
                {
                    state["status"] = "complete";
                    Show(survey, state, null, ref result);
                    return Codes.Close;
                }
                state["page"] = (page + 1).ToString();
                Show(survey, state, null, ref result);
                return Codes.Next;
            });
        }

        /// <summary>
        /// Ends the response in m_RawData: the response block and the e-mail alerts; m_ForcedSubmit marks it
        /// incomplete (submitted as it stands). m_Response may carry answers
        /// (id=value, URL-encoded) for questions the page left empty, such as attached files.
        /// </summary>
        public static int EndSurvey(IntPtr pSurveyData, IntPtr pEndSurveyResult)
        {
            lock (_lock)
            {
                FreeHandedOut();
                var data = Marshal.PtrToStructure<SurveyData>(pSurveyData);
                var end = new EndSurveyResult();
                int code;
                try
                {
                    Survey survey = Survey.Load(Text(data.FileName));
                    var state = Decode(Text(data.RawData));
                    foreach (var extra in Decode(Text(data.Response)))
                    {
                        string old;
                        if (!state.TryGetValue("a." + extra.Key, out old) || string.IsNullOrEmpty(old))
                            state["a." + extra.Key] = extra.Value;
                    }
                    string status = data.ForcedSubmit != 0 ? "incomplete" : Get(state, "status");
                    StringBuilder block = new StringBuilder("<ENCRYPT><DATA>***START SURVEY DATA***\r\n");
                    block.Append("Survey: ").Append(survey.Title).Append("\r\n");
                    block.Append("RecordId: ").Append(Get(state, "rid")).Append("\r\n");
                    block.Append("SiteId: ").Append(Get(state, "site")).Append("\r\n");
                    block.Append("Interviewer: ").Append(Text(data.InterviewerData)).Append("\r\n");
                    block.Append("Started: ").Append(Get(state, "start")).Append("\r\n");
                    block.Append("Ended: ").Append(DateTime.Now.ToString("s", CultureInfo.InvariantCulture)).Append("\r\n");
                    block.Append("Status: ").Append(string.IsNullOrEmpty(status) ? "complete" : status).Append("\r\n");
                    foreach (Question q in survey.Questions)
                        block.Append(q.Id).Append(": ").Append(Get(state, "a." + q.Id).Replace("\r", " ").Replace("\n", " ")).Append("\r\n");
                    end.TextFile = Out(block.ToString());

                    int size = Marshal.SizeOf<EmailAlert>();
                    end.NumEmailAlerts = survey.Alerts.Count;
                    if (end.NumEmailAlerts > 0)
                    {
                        end.EmailAlerts = Marshal.AllocCoTaskMem(size * end.NumEmailAlerts);
                        _handedOut.Add(end.EmailAlerts);
                    }
                    for (int i = 0; i < survey.Alerts.Count; i++)
                    {
                        string[] alert = survey.Alerts[i];
                        var mail = new EmailAlert
                        {
                            Address = Out(Fill(alert[0], state)),
                            Subject = Out(Fill(alert.Length > 1 ? alert[1] : string.Empty, state)),
                            Body = Out(Fill(alert.Length > 2 ? alert[2] : string.Empty, state))
                        };
                        Marshal.StructureToPtr(mail, end.EmailAlerts + i * size, false);
                    }
                    code = Codes.Close;
                }
                catch (FileNotFoundException)
                {
                    code = Codes.FileNotFound;
                }
                catch (Exception)
                {
                    code = Codes.Error;
                }
                Marshal.StructureToPtr(end, pEndSurveyResult, false);
                return code;
            }
        }

        delegate int Step(SurveyData data, Survey survey, ref SurveyResult result);

        static int Call(IntPtr pSurveyData, IntPtr pSurveyResult, Step step)
        {
            lock (_lock)
            {
                FreeHandedOut();
                var data = Marshal.PtrToStructure<SurveyData>(pSurveyData);
                var result = new SurveyResult();
                int code;
                try
                {
                    Survey survey = Survey.Load(Text(data.FileName));
                    result.CloseAfter = survey.CloseAfter ? 1 : 0;
                    result.AutoRecord = survey.AutoRecord ? 1 : 0;
                    result.SubmitIncomplete = survey.SubmitIncomplete ? 1 : 0;
                    result.AutoSubmit = survey.AutoSubmit > 0 ? 1 : 0;
                    result.AutoSubmitTimeout = survey.AutoSubmit;
                    result.ResetTimeout = survey.Timeout;
                    result.NumPages = survey.Pages.Count;
                    result.NumUploadQuestions = survey.Questions.Count(q => q.Kind == "photo" || q.Kind == "signature" || q.Kind == "audio");
                    code = step(data, survey, ref result);
                }
                catch (FileNotFoundException)
                {
                    code = Codes.FileNotFound;
                }
                catch (InvalidDataException e)
                {
                    result.Message = Out(e.Message);
                    code = Codes.NotASurveyFile;
                }
                catch (Exception e)
                {
                    result.Message = Out(e.Message);
                    code = Codes.Error;
                }
                result.Ok = result.Html != IntPtr.Zero ? 1 : 0;
                Marshal.StructureToPtr(result, pSurveyResult, false);
                return code;
            }
        }

        static void Show(Survey survey, Dictionary<string, string> state, string error, ref SurveyResult result)
        {
            int page = int.Parse(state["page"]);
            result.CurrentPage = page;
            result.InterviewerData = Out(Encode(state));
            result.RecordId = Out(Get(state, "rid"));
            result.Html = Out(Page(survey, page, state, error));
        }

        static string Page(Survey survey, int page, Dictionary<string, string> state, string error)
        {
            StringBuilder html = new StringBuilder();
            html.Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>").Append(H(survey.Title)).Append("</title></head><body>\n");
            html.Append("<h1>").Append(H(survey.Title)).Append("</h1>\n<p>Page ").Append(page).Append(" of ").Append(survey.Pages.Count).Append("</p>\n");
            if (error != null)
                html.Append("<p class=\"error\">").Append(H(error)).Append("</p>\n");
            html.Append("<form action=\"survey\" method=\"get\">\n");
            foreach (Question q in survey.Pages[page - 1])
            {
                string id = H(q.Id), value = H(Get(state, "a." + q.Id));
                html.Append("<p><label for=\"").Append(id).Append("\">").Append(H(q.Text)).Append("</label><br/>\n");
                switch (q.Kind)
                {
                    case "choice":
                        for (int i = 0; i < q.Choices.Length; i++)
                        {
                            string c = H(q.Choices[i]);
                            html.Append("<input type=\"radio\" name=\"").Append(id).Append("\" id=\"").Append(id).Append("_c").Append(i)
                                .Append("\" value=\"").Append(c).Append(c == value ? "\" checked/>" : "\"/>")
                                .Append("<label for=\"").Append(id).Append("_c").Append(i).Append("\">").Append(c).Append("</label>\n");
                        }
                        break;
                    case "photo":
                    case "audio":
                        string button = q.Kind == "photo"
                            ? "fileupload_photo_" + (q.Choices.Length > 0 ? q.Choices[0].ToLowerInvariant() + "_" : string.Empty) + q.Id
                            : "fileupload_audio_" + q.Id;
                        html.Append("<input type=\"hidden\" name=\"").Append(id).Append("\" id=\"").Append(id).Append("_1\" value=\"").Append(value).Append("\"/>");
                        html.Append("<input type=\"button\" id=\"").Append(H(button)).Append("\" value=\"").Append(q.Kind == "photo" ? "Add photo" : "Record audio")
                            .Append("\" onclick=\"jsBridge.invokeAction(this.id)\"/>\n");
                        break;
                    case "signature":
                        html.Append("<input type=\"hidden\" name=\"").Append(id).Append("\" id=\"").Append(id).Append("_1\" value=\"").Append(value).Append("\"/>");
                        html.Append("<canvas id=\"").Append(id).Append("_canvas\" width=\"300\" height=\"100\"></canvas>\n");
                        html.Append("<input type=\"button\" id=\"signaturesave_").Append(id).Append("\" value=\"Save signature\" onclick=\"jsBridge.invokeAction('signaturesave_' + document.getElementById('")
                            .Append(id).Append("_canvas').toDataURL() + '_").Append(id).Append("')\"/>");
                        html.Append("<input type=\"button\" id=\"signatureclear_").Append(id).Append("\" value=\"Clear signature\" onclick=\"jsBridge.invokeAction('signaturesave__")
                            .Append(id).Append("')\"/>\n");
                        break;
                    default:
                        html.Append("<input type=\"").Append(q.Kind == "number" ? "number" : "text").Append("\" name=\"").Append(id).Append("\" id=\"").Append(id)
                            .Append("\" value=\"").Append(value).Append("\"/>\n");
                        break;
                }
                html.Append("</p>\n");
            }
            bool last = page >= survey.Pages.Count;
            html.Append(last ? "<input type=\"submit\" name=\"submit\" value=\"Submit\"/>\n" : "<input type=\"submit\" name=\"next\" value=\"Next\"/>\n");
            html.Append("</form>\n<p>");
            if (page > 1)
                html.Append("<a href=\"?target=back\">Back</a> ");
            html.Append("<a href=\"?target=save\">Save</a> <a href=\"?target=reset\">Reset</a></p>\n</body></html>");
            return html.ToString();
        }

        static string Fill(string text, Dictionary<string, string> state)
        {
            foreach (var item in state.Where(s => s.Key.StartsWith("a.")))
                text = text.Replace("{" + item.Key.Substring(2) + "}", item.Value);
            return text;
        }

        static string H(string text) => WebUtility.HtmlEncode(text ?? string.Empty);

        static string Get(Dictionary<string, string> state, string key)
        {
            string value;
            return state.TryGetValue(key, out value) ? value : string.Empty;
        }

        static string Encode(Dictionary<string, string> state)
        {
            return string.Join("&", state.Select(s => Uri.EscapeDataString(s.Key) + "=" + Uri.EscapeDataString(s.Value ?? string.Empty)));
        }

        /// <summary>Reads a query as a browser sends it (+ is a space). A key given twice keeps its last value.</summary>
        static Dictionary<string, string> Decode(string query)
        {
            var values = new Dictionary<string, string>();
            foreach (string pair in (query ?? string.Empty).TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
                values[Uri.UnescapeDataString(key.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
            }
            return values;
        }

        static string Text(IntPtr p) => p == IntPtr.Zero ? string.Empty : Marshal.PtrToStringUTF8(p);

        static IntPtr Out(string text)
        {
            IntPtr p = Marshal.StringToCoTaskMemUTF8(text);
            _handedOut.Add(p);
            return p;
        }

        static void FreeHandedOut()
        {
            foreach (IntPtr p in _handedOut)
                Marshal.FreeCoTaskMem(p);
            _handedOut.Clear();
        }
    }
}
