using System.Xml.Serialization;
using CyveNex;
using SolvaTix;
using Xunit;

namespace SymeMex.Tests
{
    public class CoreTests
    {
        [Fact]
        public void FirstStartCopiesSettingsAndNextStartWritesTheVersion()
        {
            string data = TestDevice.Reset();

            SurveyManager.Instance.Initialise();

            Assert.True(File.Exists(Path.Combine(data, "Settings.xml")));
            Assert.True(Settings.Instance.DemoMode);
            // A first start writes no version file; only the next start does.
            Assert.False(File.Exists(Path.Combine(data, "Version.txt")));

            // This relies on the copied default reading exactly <AutoSyncTime>10<. If the default
            // changes, Replace does nothing and the check for 33 fails.
            File.WriteAllText(Path.Combine(data, "Settings.xml"), File.ReadAllText(Path.Combine(data, "Settings.xml")).Replace("<AutoSyncTime>10<", "<AutoSyncTime>33<"));
            SurveyManager.Instance.Initialise();

            Assert.Equal(AppData.Version, File.ReadAllText(Path.Combine(data, "Version.txt")));
            Assert.Equal(33, Settings.Instance.AutoSyncTime);

            // An empty version file, as a rewrite cut short leaves it, is rewritten and the settings still load.
            File.WriteAllText(Path.Combine(data, "Version.txt"), "");
            File.WriteAllText(Path.Combine(data, "Settings.xml"), File.ReadAllText(Path.Combine(data, "Settings.xml")).Replace(">33<", ">44<"));
            SurveyManager.Instance.Initialise();
            Assert.Equal((AppData.Version, 44), (File.ReadAllText(Path.Combine(data, "Version.txt")), Settings.Instance.AutoSyncTime));
        }

        [Fact]
        public void UpgradeFrom4xImportsSettingsUsersAndStatisticsOnce()
        {
            string data = TestDevice.Reset();
            Directory.CreateDirectory(Path.Combine(data, "Users"));
            File.WriteAllText(Path.Combine(data, "Version.txt"), "v4.2");
            // Lines mix CRLF and LF, so both endings must parse. The URL lacks the colon after the
            // scheme and is expected back with it.
            File.WriteAllText(Path.Combine(data, "Settings.txt"), "UPDATETIMER:900\r\nKIOSKMODE:YES\nSYNCBATTERY:30\nDIFFERENTSUBMITMESSAGE:YES\nHIDESUBMITMESSAGE:NO\nURL:http//old.example:8080/CyveNexServer\nDISABLEAPPTIMEOUT:YES\n");
            // The second line has too few fields and must be skipped, which leaves one user.
            File.WriteAllText(Path.Combine(data, "Users.txt"), "bob,HASH,42,ENC,https://srv.example,False,SER,KEY\nshort,line\n");
            File.WriteAllText(Path.Combine(data, "Statistics.txt"), "2026-12-01,10:30,bob,Survey A,C,1\n2026-12-02,11:00,bob,Survey A,P,2\n");

            SurveyManager.Instance.Initialise();

            // The old value 900 comes back as 15, a division by 60.
            Assert.Equal(15, Settings.Instance.AutoSyncTime);
            Assert.True(Settings.Instance.KioskMode);
            Assert.Equal(50, Settings.Instance.BatteryPercent);
            // DIFFERENTSUBMITMESSAGE:YES maps to the custom message type.
            Assert.Equal(SubmitMessage.eCustom, Settings.Instance.SubmitMessageType);
            Assert.Equal("http://old.example:8080/CyveNexServer", Settings.Instance.Url);
            // The old flag is inverted: disabling the timeout gives EnableAppTimeout false.
            Assert.False(Settings.Instance.EnableAppTimeout);
            User bob = UsersData.Instance.GetUserDetails("bob");
            // Fields 3, 4, 5, 6 and 8 of the old line give the id, encrypted password, URL, flag
            // and key. The hash and field 7 are not checked.
            Assert.Equal(("42", "ENC", "https://srv.example", false, "KEY"), (bob.UserId, bob.EncryptedPassword, bob.Url, bob.FromSubsServer.Value, bob.CertificatePublicKey));
            Assert.Equal(1, UsersData.Instance.Count);
            List<Statistic> stats;
            using (var reader = new StreamReader(Path.Combine(data, "Statistics.xml")))
                stats = (List<Statistic>)new XmlSerializer(typeof(List<Statistic>)).Deserialize(reader);
            // The codes C and P map to Completed and Partial in file order. The date and time
            // fields join into one DateTime.
            Assert.Equal(new[] { StatType.Completed, StatType.Partial }, stats.Select(s => s.Type));
            Assert.Equal(new DateTime(2026, 12, 2, 11, 0, 0), stats[1].Date);
            // Each old file is kept under a backup name, and the settings source is removed.
            foreach (string backup in new[] { "SettingsBackup.txt", "UsersBackup.txt", "StatsBackup.txt" })
                Assert.True(File.Exists(Path.Combine(data, backup)));
            Assert.False(File.Exists(Path.Combine(data, "Settings.txt")));

            // A second 4.x file is not imported again: the backup marks the upgrade as done.
            File.WriteAllText(Path.Combine(data, "Settings.txt"), "KIOSKMODE:NO\n");
            File.WriteAllText(Path.Combine(data, "Version.txt"), "4.2");
            SurveyManager.Instance.Initialise();
            // KioskMode stays true from the first import, even though the new file says NO.
            Assert.True(Settings.Instance.KioskMode);
        }

        /// <summary>
        /// Without msf the folder gets no .msf file, which the list test expects to keep it hidden.
        /// </summary>
        private static void AddSurvey(string id, string name, bool msf, ProjectStatus status = ProjectStatus.Live)
        {
            string folder = Path.Combine(FolderHelper.SurveyFolder, id);
            Directory.CreateDirectory(folder);
            FolderHelper.SetName(folder, name);
            FolderHelper.SetPaused(folder, status);
            if (msf)
                File.WriteAllText(Path.Combine(folder, id + ".msf"), "survey");
        }

        [Fact]
        public void SurveyListIsNaturallySortedAndHidesPausedSurveysWithoutPartials()
        {
            TestDevice.Reset();
            Settings.Instance.DemoMode = false;
            UsersData.Instance.LoggedInUser = new User { Id = Guid.NewGuid(), Username = "bob" };
            FolderHelper.SetupUserFolders();
            AddSurvey("s1", "snsurvey_10", true);
            AddSurvey("s2", "snsurvey_2", true);
            AddSurvey("s3", "Paused survey", true, ProjectStatus.Paused);
            AddSurvey("s4", "snpaused_with_partials", true, ProjectStatus.Paused);
            // s3 is paused without partials and s5 has no .msf, so neither may appear.
            AddSurvey("s5", "No msf", false);
            Directory.CreateDirectory(Path.Combine(FolderHelper.PartialsFolder, "s4"));
            File.WriteAllText(Path.Combine(FolderHelper.PartialsFolder, "s4", "partial1.xml"), "partial");
            // A survey left only in the partials folder is still listed, under its folder name.
            Directory.CreateDirectory(Path.Combine(FolderHelper.PartialsFolder, "snz_only_partials"));
            File.WriteAllText(Path.Combine(FolderHelper.PartialsFolder, "snz_only_partials", "partial1.xml"), "partial");

            List<SurveyData> surveys = SurveyManager.Instance.GetListSurveys();

            // Per these names, the sn prefix is dropped, underscores become spaces and the first
            // letter is raised. Numbers compare by value, so 2 comes before 10.
            Assert.Equal(new[] { "Paused with partials", "Survey 2", "Survey 10", "Z only partials" }, surveys.Select(s => s.displayname));
            Assert.Equal(new[] { true, false, false, true }, surveys.Select(s => s.HasPartials));
            Assert.Equal(Path.Combine(FolderHelper.SurveyFolder, "s2", "s2.msf"), surveys[1].msf);
        }

        [Fact]
        public void OnlyResultsZipsNamedSurveyGuidAndCountAreIndexed()
        {
            string data = TestDevice.Reset();
            // Only the third name has the form name.guid.count.zip. A missing or non-GUID middle
            // part makes the entry invalid.
            foreach (var (name, valid) in new[] { ("Survey.zip", false), ("Survey.notaguid.3.zip", false), ("Survey." + Guid.NewGuid() + ".3.zip", true) })
            {
                // All three zips are empty, so only the name tells them apart.
                Zip.ZipFiles(new List<string>(), Path.Combine(data, name));
                Assert.Equal(valid, new Operations.Services.ResponsesIndexEntry(Path.Combine(data, name)).IsValid);
            }
        }

        [Fact]
        public void SettingsAreSavedAndLoadedBack()
        {
            TestDevice.Reset();
            Settings.Instance.AutoSyncTime = 25;
            Settings.Instance.Url = "http://127.0.0.1:5000/CyveNexServer/WebServiceSurveys.asmx";
            Settings.Instance.SubmitMessageType = SubmitMessage.eCustom;
            Settings.Instance.Save();
            // This is changed after saving, so the check shows Load read the file rather than
            // keeping the value in memory.
            Settings.Instance.AutoSyncTime = 1;

            Settings.Instance.Load();

            Assert.Equal(25, Settings.Instance.AutoSyncTime);
            Assert.Equal("http://127.0.0.1:5000/CyveNexServer/WebServiceSurveys.asmx", Settings.Instance.Url);
            Assert.Equal(SubmitMessage.eCustom, Settings.Instance.SubmitMessageType);
        }

        [Fact]
        public void DeviceIdIsKeptAcrossRuns()
        {
            TestDevice.Reset();

            string id = new DeviceId().GetDeviceId();

            Assert.StartsWith("02-", id);
            // A second instance must give the same id, so the id is kept and not made afresh.
            Assert.Equal(id, new DeviceId().GetDeviceId());
        }

        [Fact]
        public void StoredUserIsVerifiedAfterReloadAndWrongPasswordRefused()
        {
            TestDevice.Reset();
            User added = UsersData.Instance.AddOrUpdateUser(new User { Id = Guid.NewGuid(), Username = "Bob", HashedPassword = Hash.HashString("secret"), Url = "http://127.0.0.1" });
            // The same name in another case updates the stored user: the first Id stays, the new
            // hash replaces the old, and the count stays at 1.
            UsersData.Instance.AddOrUpdateUser(new User { Id = Guid.NewGuid(), Username = "bob", HashedPassword = Hash.HashString("secret2"), Url = "http://127.0.0.1" });

            UsersData.Instance.Start();

            User user = null;
            // The first password was replaced, so it fails and leaves user null.
            Assert.False(UsersData.Instance.VerifyLocalUser("bob", "secret", ref user));
            Assert.Null(user);
            Assert.True(UsersData.Instance.VerifyLocalUser("BOB", "secret2", ref user));
            Assert.Equal(added.Id, user.Id);
            Assert.Equal(1, UsersData.Instance.Count);
            Assert.True(UsersData.Instance.SetLoggedInUser(added.Id));
            // The folder keeps the case of the first name added, not the later "bob".
            Assert.Equal(Path.Combine(TestDevice.DataFolder, "Users", "Bob", "Surveys"), FolderHelper.SurveyFolder);
        }
    }
}
