/*
 * These tests run the survey flow on a simulated phone by sending text commands and checking the
 * returned screen text, the saved responses.txt file and the stats file. SurveyPhone builds a
 * known state for each test: Start resets the device, logs ann in, writes the "Site visit" survey
 * file and starts a phone. ToPageTwo answers page one, and the timeout helpers switch to
 * Settings-page minutes and then backdate the idle clock. Tests that need a different survey pass
 * Survey with one of its lines replaced, so those exact lines must stay in the constant.
 */
using SolvaTix;
using Xunit;

namespace SymeMex.Tests
{
    /// <summary>
    /// The phone with user ann logged in and remembered, and one downloaded survey, "Site visit", in her survey folder.
    /// </summary>
    internal static class SurveyPhone
    {
        /// <summary>
        /// The "page" line splits the survey into two pages, q1 and q2 on page one and q3 to q6 on
        /// page two, which gives the "Page 1 of 2" and "Page 2 of 2" the tests expect. Tests
        /// replace the exact substrings "siteid: yes\n" and "submitincomplete: yes\n", so editing
        /// either line breaks those tests.
        /// </summary>
        public const string Survey = "title: Site visit\nsiteid: yes\nsubmitincomplete: yes\n" +
            "q1* text Your name?\nq2 choice Rating?|Good|Poor\npage\nq3 number Visitors?\nq4 photo Photo|small\nq5 signature Sign here\nq6 audio Comments\n";

        /// <summary>
        /// As an expression-bodied property, it reads FolderHelper.SurveyFolder again on every use,
        /// not once when the class loads.
        /// </summary>
        public static string Folder => Path.Combine(FolderHelper.SurveyFolder, "snSiteVisit");

        /// <summary>
        /// Settings, folders, the survey file and its name are all written before phone.Start, so
        /// the app sees them when it starts. The caller owns the returned phone and must Stop it.
        /// </summary>
        public static Phone.Device Start(string survey = Survey)
        {
            string data = TestDevice.ResetRemembered("ann");
            Settings.Instance.SubmitMessageType = SubmitMessage.eNone;
            Settings.Instance.TimeoutMessageTime = 600;
            // The settings are saved here, before the phone starts, so they are on disk when the
            // app loads them.
            Settings.Instance.Save();
            FolderHelper.SetupUserFolders();
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Path.Combine(Folder, "SiteVisit.msf"), survey);
            FolderHelper.SetName(Folder, "Site visit");
            var phone = new Phone.Device();
            phone.Start(data);
            return phone;
        }

        /// <summary>Opens the survey, gives the site id and answers page one; returns the screen of page two.</summary>
        public static string ToPageTwo(Phone.Device phone)
        {
            // The Site ID screen appears only while the survey keeps its "siteid: yes" line. With
            // that line removed, the tap leads straight to page one and this step is skipped.
            if (phone.Command("tap Site visit").Contains("== Site ID =="))
            {
                phone.Command("type txtSiteId S1");
                phone.Command("tap OK");
            }
            phone.Command("fill q1 Ann");
            phone.Command("fill q2 Good");
            return phone.Command("submit");
        }

        /// <summary>
        /// The file is read fresh on each access. File.ReadAllText throws if responses.txt has not
        /// been written yet.
        /// </summary>
        public static string Responses => File.ReadAllText(Path.Combine(Folder, "responses.txt"));

        /// <summary>Turns the survey file's timeouts off, so the Settings page's minutes apply from the next page.</summary>
        public static void UseSettingsPageMinutes(bool autoSubmit)
        {
            // Turning UseSurveySettings off makes the 1-minute idle and auto-submit values below
            // apply instead of the survey file's timeout or autosubmit lines.
            Settings.Instance.UseSurveySettings = false;
            Settings.Instance.UseIdleTimeout = true;
            Settings.Instance.IdleTimeout = 1;
            Settings.Instance.AutoSubmitLast = autoSubmit;
            Settings.Instance.AutoSubmitTime = 1;
        }

        /// <summary>Moves the survey page's idle start a minute back, as if it had been left a minute ago.</summary>
        public static void IdleAMinute()
        {
            // The top of the navigation stack has to be the survey page here. If it is not,
            // FindByName or the cast fails.
            var survey = SymeMex.UI.XFormsApp.NavigationPage.Navigation.NavigationStack.Last();
            var web = (SymeMex.UI.HybridWebView)survey.FindByName("webview");
            // 61 seconds is one second past the 1-minute IdleTimeout and AutoSubmitTime set in
            // UseSettingsPageMinutes.
            web.StartTime = web.StartTime.AddSeconds(-61);
        }
    }

    public class SurveyTests
    {
        [Fact]
        public void SurveyTakenToTheEndSavesItsResponseAndCountsItCompleted()
        {
            var phone = SurveyPhone.Start();
            // The count is taken before the survey is taken, so the final check compares a
            // difference of one and does not depend on an absolute total.
            int completed = StatsFile.Read().Count(s => s.Type == StatType.Completed && s.SurveyName == "Site visit");

            Assert.Contains("== Site ID ==", phone.Command("tap Site visit"));
            phone.Command("type txtSiteId S1");
            phone.Command("tap OK");
            phone.Command("fill q1 Ann");
            phone.Command("fill q2 Good");
            Assert.Contains("Page 2 of 2", phone.Command("submit"));
            phone.Command("fill q3 12");
            string screen = phone.Command("submit");

            // After the last page is submitted, the survey opens again at page one, ready for the
            // next response.
            Assert.Contains("Page 1 of 2", screen);
            string responses = SurveyPhone.Responses;
            // The first 36 characters of responses.txt must parse as a Guid, the length of its
            // hyphenated form.
            Assert.True(Guid.TryParse(responses.Substring(0, 36), out _));
            Assert.Contains("<ENCRYPT><DATA>***START SURVEY DATA***", responses);
            // Response lines end in "\r\n", so these checks depend on that exact line ending.
            Assert.Contains("SiteId: S1\r\n", responses);
            Assert.Contains("Status: complete\r\n", responses);
            Assert.Contains("q1: Ann\r\nq2: Good\r\nq3: 12\r\n", responses);
            Assert.Equal(completed + 1, StatsFile.Read().Count(s => s.Type == StatType.Completed && s.SurveyName == "Site visit"));
            phone.Stop();
        }

        [Fact]
        public void WebViewRendererGivenANewElementKeepsThePageBridge()
        {
            TestDevice.Reset();
            var renderer = new SymeMex.UI.HybridWebViewRenderer();
            renderer.SetElement(new SymeMex.UI.HybridWebView());
            var element = new SymeMex.UI.HybridWebView();
            string called = null;
            element.RegisterAction(data => called = data);

            renderer.SetElement(element);
            // The JavaScript call goes through the control and must reach the action registered on
            // the second element, not the first one given to the renderer.
            renderer.Control.CallJavascriptInterface("jsBridge", "invokeAction", "next");

            Assert.Equal("next", called);
        }

        [Fact]
        public void BackOnAnUntouchedFirstPageLeavesWithoutAskingOtherwiseAsks()
        {
            // With the site id line removed, tapping the survey opens page one directly.
            var phone = SurveyPhone.Start(SurveyPhone.Survey.Replace("siteid: yes\n", ""));
            phone.Command("tap Site visit");

            string screen = phone.Command("back");
            Assert.Contains("[row] Site visit", screen);
            Assert.DoesNotContain("-- alert", screen);

            phone.Command("tap Site visit");
            phone.Command("fill q1 Ann");
            // Once q1 has an answer, back asks for confirmation. Answering Yes leaves the survey
            // without writing responses.txt.
            Assert.Contains("-- alert", phone.Command("back"));
            Assert.Contains("[row] Site visit", phone.Command("answer Yes"));
            Assert.False(File.Exists(Path.Combine(SurveyPhone.Folder, "responses.txt")));
            phone.Stop();
        }

        [Fact]
        public void IdleSurveyShowsTheTimeoutDialogAndSubmitsWhatItHas()
        {
            // The timeout line is inserted right after submitincomplete, which keeps the rest of
            // the survey as it was.
            var phone = SurveyPhone.Start(SurveyPhone.Survey.Replace("submitincomplete: yes\n", "submitincomplete: yes\ntimeout: 3\n"));
            SurveyPhone.ToPageTwo(phone);

            Assert.Contains("-- popup", phone.WaitFor("-- popup", 30));
            string screen = phone.Command("tap OK");

            // Tapping OK on the timeout popup saves the page-one answers with Status incomplete
            // and reopens the survey at page one.
            Assert.Contains("Page 1 of 2", screen);
            Assert.Contains("Status: incomplete\r\n", SurveyPhone.Responses);
            Assert.Contains("q1: Ann\r\n", SurveyPhone.Responses);

            SurveyPhone.UseSettingsPageMinutes(autoSubmit: false);
            SurveyPhone.ToPageTwo(phone);
            // Within 5 the one-minute Settings-page timeout has not elapsed, so no popup may
            // appear until IdleAMinute backdates the clock.
            Assert.DoesNotContain("-- popup", phone.WaitFor("-- popup", 5));
            SurveyPhone.IdleAMinute();
            Assert.Contains("-- popup", phone.WaitFor("-- popup", 10));
            phone.Stop();
        }

        [Fact]
        public void IdleSurveyWithAutoSubmitSubmitsItsPageByItself()
        {
            var phone = SurveyPhone.Start(SurveyPhone.Survey.Replace("submitincomplete: yes\n", "submitincomplete: yes\nautosubmit: 5\n"));
            SurveyPhone.ToPageTwo(phone);
            phone.Command("fill q3 12");

            // With no tap at all, the page-two answer q3 is submitted together with page one's
            // answers.
            Assert.Contains("Page 1 of 2", phone.WaitFor("Page 1 of 2", 30));
            Assert.Contains("q1: Ann\r\nq2: Good\r\nq3: 12\r\n", SurveyPhone.Responses);

            SurveyPhone.UseSettingsPageMinutes(autoSubmit: true);
            SurveyPhone.ToPageTwo(phone);
            phone.Command("fill q3 7");
            // As with the timeout test, the one-minute auto-submit must not fire until the idle
            // start is moved back.
            Assert.DoesNotContain("Page 1 of 2", phone.WaitFor("Page 1 of 2", 5));
            SurveyPhone.IdleAMinute();
            Assert.Contains("Page 1 of 2", phone.WaitFor("Page 1 of 2", 10));
            Assert.Contains("q3: 7\r\n", SurveyPhone.Responses);
            phone.Stop();
        }

        [Fact]
        public void SurveyLeftAsleepReopensWhereItWasOnTheNextStart()
        {
            var phone = SurveyPhone.Start();
            SurveyPhone.ToPageTwo(phone);
            // The phone sleeps on page two before it stops. The new device then starts on the same
            // data folder without a Reset, so the saved survey is still there.
            phone.Command("sleep");
            phone.Stop();

            var again = new Phone.Device();
            string screen = again.Start(TestDevice.DataFolder);
            Assert.Contains("saved survey", screen);
            screen = again.Command("answer Yes");

            // Answering Yes reopens page two, and the page-one answers kept from before the sleep
            // still reach responses.txt.
            Assert.Contains("Page 2 of 2", screen);
            again.Command("fill q3 3");
            again.Command("submit");
            Assert.Contains("q1: Ann\r\nq2: Good\r\nq3: 3\r\n", SurveyPhone.Responses);
            again.Stop();
        }
    }
}
