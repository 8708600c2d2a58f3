/*
 * Checks the statistics, settings, help and about pages opened from the survey list. Each test
 * calls LoggedIn first. It resets the device as a remembered user, replaces the stored statistics
 * with the given records, and only then starts the phone, so the pages read the seeded data. Stat
 * builds records at 9 a.m. a given number of days back. ThreeRecords holds two records from today
 * for one user and one from three days ago for another, which the date-range and delete checks
 * split apart.
 */
using SolvaTix;
using Xunit;

namespace SymeMex.Tests
{
    /// <summary>Statistics, Settings, Help and About, opened from the survey list of a logged-in user.</summary>
    public sealed class PagesTests : IDisposable
    {
        /// <summary>
        /// Not readonly, because the settings test replaces it with a new device to check what
        /// survives a restart.
        /// </summary>
        private Phone.Device phone = new Phone.Device();

        public void Dispose()
        {
            // Answering OK clears any dialog a test leaves open before the phone stops.
            phone.Command("answer " + Localisation.Resources.ButtonTextOk);
            phone.Stop();
        }

        private void LoggedIn(params Statistic[] stats)
        {
            string data = TestDevice.ResetRemembered("bob");
            // The stats file is read, cleared and rewritten rather than deleted, so exactly the
            // given records remain.
            List<Statistic> list = StatsFile.Read();
            list.Clear();
            list.AddRange(stats);
            StatsFile.Write(list);
            // With the summary off, the stats page opens on the record list, which the tests check
            // first.
            Utils.Locator.Stats.ShowSummary = false;
            phone.Start(data);
        }

        private static Statistic Stat(int daysAgo, string survey, string user, StatType type, int count)
        {
            // The fixed 9 a.m. time keeps a record made today inside today, whatever time the test
            // runs.
            return new Statistic { Date = DateTime.Today.AddDays(-daysAgo).AddHours(9), SurveyName = survey, User = user, Type = type, Count = count };
        }

        private static readonly Statistic[] ThreeRecords =
        {
            Stat(0, "Site visit", "bob", StatType.Completed, 1),
            Stat(0, "Site visit", "bob", StatType.Uploaded, 2),
            Stat(3, "Site visit", "ann", StatType.Completed, 1),
        };

        [Fact]
        public void StatisticsListRecordsAndSummarisePerSurveyAndUserInTheDateRange()
        {
            LoggedIn(ThreeRecords);

            string screen = phone.Command("tap buttonStats");
            Assert.Contains("[header StatisticsData] Date | Survey | User | Type", screen);
            Assert.Contains("| Site visit | bob | Uploaded", screen);
            Assert.Contains("| Site visit | ann | Completed", screen);

            phone.Command("toggle buttonSummary");
            // From five days back all three records are in range. One user shows 1 completed and 2
            // uploaded, the other 1 completed and 0 uploaded.
            screen = phone.Command("pick datePickerFrom " + DateTime.Today.AddDays(-5).ToString("yyyy-MM-dd"));
            Assert.Contains("[row] Site visit | bob | 1 | 2", screen);
            Assert.Contains("[row] Site visit | ann | 1 | 0", screen);

            // From yesterday on, the record from three days ago falls out of range and only
            // today's row is left.
            screen = phone.Command("pick datePickerFrom " + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"));
            Assert.Contains("[row] Site visit | bob | 1 | 2", screen);
            Assert.DoesNotContain("| ann |", screen);
        }

        [Fact]
        public void StatisticsExportWritesTheRecordsToAnHtmlFileInDocuments()
        {
            LoggedIn(ThreeRecords);
            phone.Command("tap buttonStats");

            string screen = phone.Command("tap buttonSaveStats");

            Assert.Contains(Localisation.Resources.StatsFileSaveOK, screen);
            // Single() requires exactly one export file matching the pattern in the public
            // Documents folder.
            string file = Directory.GetFiles(Android.OS.Environment.GetExternalStoragePublicDirectory("Documents").Path, "SymeMexStatistics.*.html").Single();
            string html = File.ReadAllText(file);
            Assert.Contains("<td align=\"center\">ann</td><td align=\"center\">Site visit</td>", html);
            Assert.Contains("Uploaded</font></td><td align=\"center\">2</td>", html);
            // Carriage returns are removed so the ending check holds whichever line ending the
            // file uses.
            Assert.EndsWith("</html>\n", html.Replace("\r", ""));
        }

        [Fact]
        public void StatisticsDeleteAfterDaysIsSavedAndHidesOlderRecords()
        {
            LoggedIn(ThreeRecords);
            phone.Command("tap buttonStats");

            phone.Command("toggle DeleteStats");
            // A two-day limit hides the record from three days ago. Both the limit and the delete
            // switch must be written to Settings.xml.
            string screen = phone.Command("type txtDeleteDays 2");

            Assert.DoesNotContain("| ann |", screen);
            Assert.Contains("<StatisticsDays>2</StatisticsDays>", File.ReadAllText(Path.Combine(TestDevice.DataFolder, "Settings.xml")));
            Assert.Contains("<StatsDoDelete>true</StatsDoDelete>", File.ReadAllText(Path.Combine(TestDevice.DataFolder, "Settings.xml")));
        }

        [Fact]
        public void SettingsOutOfRangeValueIsRefusedWithItsMessage()
        {
            LoggedIn();
            phone.Command("tap buttonSettings");
            phone.Command("type txtSyncBattery 150");

            string screen = phone.Command("tap saveButton");

            // The message names the field label without its colon and gives the range 10 to 100.
            // The saved battery value stays at 10.
            Assert.Contains(string.Format(Localisation.Resources.ValidateBetween, Localisation.Resources.SettingsLabelSyncBattery.Replace(":", ""), 10, 100), screen);
            Assert.Equal(10, SettingsWriter.Load().BatteryPercent);
        }

        [Fact]
        public void SettingsChangeIsSavedAndKeptAtTheNextStart()
        {
            LoggedIn();
            phone.Command("tap buttonSettings");
            phone.Command("type txtSyncBattery 30");
            phone.Command("toggle swEnableAppTimeout");
            phone.Command("tap Custom");
            phone.Command("type txtSubmitMessage Thanks, Bob!");
            // Saving returns to the survey list. A new device is then started on the same data
            // folder to read the settings back.
            Assert.Contains("== SelectSurveyUI ==", phone.Command("tap saveButton"));
            phone.Stop();
            phone = new Phone.Device();
            phone.Start(TestDevice.DataFolder);
            string screen = phone.Command("tap buttonSettings");

            Assert.Contains("[entry txtSyncBattery] 30", screen);
            Assert.Contains("[switch swEnableAppTimeout] off", screen);
            Assert.Contains("[editor txtSubmitMessage] Thanks, Bob!", screen);
            // Switching to Default and saving, then back to Custom, must bring back the earlier
            // custom text.
            phone.Command("tap Default");
            phone.Command("tap saveButton");
            phone.Command("tap buttonSettings");
            Assert.Contains("[editor txtSubmitMessage] Thanks, Bob!", phone.Command("tap Custom"));
        }

        [Fact]
        public void CustomSubmitMessageMustNotBeBlank()
        {
            LoggedIn();
            phone.Command("tap buttonSettings");
            phone.Command("tap Custom");
            // The message is typed as whitespace only, which must count as blank.
            phone.Command("type txtSubmitMessage  ");

            Assert.Contains(Localisation.Resources.SettingsSubmitMessageError, phone.Command("tap saveButton"));
        }

        [Fact]
        public void YesNoAlertGivesTheAnswerOnceItIsGiven()
        {
            LoggedIn();
            Task<bool> answer = null;
            // The alert is started on the UI thread and its task is kept. After the phone answers
            // Yes, the task must finish with true within five seconds.
            Xamarin.Forms.Platform.Android.UiThread.Invoke(() => answer = SymeMex.UI.MessageBox.ShowMessageYesNoAsync("Go on?", null, null));

            phone.Command("answer Yes");

            Assert.True(answer.Wait(5000) && answer.Result);
        }

        [Fact]
        public void HelpAndAboutShowTheirPages()
        {
            LoggedIn();

            Assert.Contains("[text] Troubleshooting", phone.Command("tap buttonHelp"));
            phone.Command("back");
            string screen = phone.Command("tap buttonAbout");
            Assert.Contains("[text] Version " + AppData.Version, screen);
            Assert.Contains("[text] © " + DateTime.Now.Year + " Talvefen", screen);
            // Following the privacy link must open the browser at the branding's privacy address.
            Assert.Contains("[browser] " + AppData.Branding.PrivacyURL, phone.Command("link Privacy policy"));
        }
    }
}
