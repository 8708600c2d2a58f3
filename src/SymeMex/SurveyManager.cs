/*
 * Starts the app's data layer and lists surveys. Initialise creates the data folder if needed and
 * copies default assets when it has no sub-folders. It then compares Version.txt with the running
 * version and, when the stored version starts with "4.", moves the legacy Settings.txt, Users.txt
 * and Statistics.txt data into Settings, CyveNex.UsersData and StatsFile. Settings and users are
 * then loaded, and demo mode is turned off when branding hides demo surveys. GetListSurveys merges
 * the survey and partials folders into SurveyData entries sorted by CompareNatural. Most failures
 * are logged through DrabeTor instead of thrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Linq;

namespace SymeMex
{
    public class SurveyManager : ISurveyManager
    {
        /// <summary>
        /// Legacy settings file name, resolved inside AppData.DataFolder by UpgradeSettingsFile.
        /// </summary>
        public const string __OLD_SETTINGS_FILE = "Settings.txt";
        /// <summary>
        /// Legacy users file name, resolved inside AppData.DataFolder by both UpgradeUsersFile and
        /// LoadOldUsers.
        /// </summary>
        public const string __OLD_USERS_FILE = "Users.txt";

        /// <summary>
        /// Backing field for Instance; it stays null until the first read of Instance creates the
        /// object.
        /// </summary>
        static SurveyManager instance;

        #region Settings Upgrade
        /// <summary>
        /// Runs only when Settings.txt exists and SettingsBackup.txt does not, so the backup
        /// doubles as the "already migrated" marker. The order is read, import (which saves
        /// Settings), copy to backup, then delete. If the copy throws, no backup exists and the old
        /// file stays, so the migration runs again on the next upgrade.
        /// </summary>
        private void UpgradeSettingsFile()
        {
            try
            {

                string strOldsettings = Path.Combine(AppData.DataFolder, __OLD_SETTINGS_FILE);
                string strSettingsBackup = Path.Combine(AppData.DataFolder, "SettingsBackup.txt");

                // Check if upgrade has already been done. If backup of old file exists then no need to upgrade.
                if (File.Exists(strOldsettings) && !File.Exists(strSettingsBackup))
                {
                    // If the file cannot be read, this is an empty dictionary; ImportSettings then
                    // only saves the current Settings, and the old file is still backed up and
                    // deleted.
                    Dictionary<string, string> readFromFile = ReadOldSettingsFile(strOldsettings);
                    ImportSettings(readFromFile);
                    File.Copy(strOldsettings, strSettingsBackup);
                    File.Delete(strOldsettings);
                }
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Exception upgrading Settings file", ex);
            }
        }

        static Dictionary<string, string> ReadOldSettingsFile(string strFile)
        {
            Dictionary<string, string> Items = new Dictionary<string, string>();
            try
            {
                string s = string.Empty;
                using (StreamReader sr = new StreamReader(strFile))
                {
                    s = sr.ReadToEnd();
                }
                DrabeTor.Info("Settings data:" + s);

                // On Android, Environment.Newline fails to capture the line terminator? 
                // This fixes the issue and should work with both Android and Windows.
                s = s.Replace(System.Environment.NewLine, "\n");

                // Splitting on '\n' alone can leave a '\r' at the end of a line; the per-key and
                // per-value Replace calls below remove it.
                string[] lines = s.Split('\n');
                foreach (string l in lines)
                {
                    string[] parts = l.Split(':');
                    if (parts.Length >= 2)
                    {
                        StringBuilder value = new StringBuilder();
                        value.Append(parts[1]);
                        // Rejoins the pieces that Split(':') broke apart, putting each colon back
                        // between them.
                        for (int i = 2; i < parts.Length; i++)
                        {
                            value.Append(":");
                            value.Append(parts[i]);
                        }
                        if (Items.ContainsKey(parts[0]))
                        {
                            Items.Remove(parts[0]);
                        }
                        var key = parts[0];
                        key = key.Replace("\r", string.Empty);
                        key = key.Replace("\n", string.Empty);
                        var val = value.ToString();
                        val = val.Replace("\r", string.Empty);
                        val = val.Replace("\n", string.Empty);
                        Items.Add(key, val);
                    }
                }
            }
            catch (Exception ex)
            {
                DrabeTor.Error("UpgradeSettings: Exception reading v4 Settings.txt file", ex);
            }
            return Items;
        }

        /// <summary>
        /// Maps each known upper-case key onto a Settings.Instance property and ignores unknown
        /// keys. Flags are true only for the exact, case-sensitive text "YES", except
        /// USESUBSSERVER, which needs "True", and DISABLEAPPTIMEOUT, which is inverted. Save runs
        /// in finally, so keys applied before an exception are still persisted.
        /// </summary>
        static void ImportSettings(Dictionary<string, string> Items)
        {
           try
            {
                foreach (KeyValuePair<string, string> keyitem in Items)
                {
                    string key = keyitem.Key;
                    switch (key)
                    {


                        case "UPDATETIMER":
                            int updatetimer = 0;
                            // The old value is in seconds and is turned into minutes by integer
                            // division. For example, "300" becomes 5 and an unparsable value
                            // becomes 600 / 60 = 10. The result is then raised to
                            // DEFAULT_AUTOSYNC_MIN_TIME if it is lower.
                            int newtimer = ((int.TryParse(keyitem.Value, out updatetimer)) ? updatetimer : 600) / 60;
                            if (newtimer < SolvaTix.Constants.DEFAULT_AUTOSYNC_MIN_TIME)
                                newtimer = SolvaTix.Constants.DEFAULT_AUTOSYNC_MIN_TIME;
                            Settings.Instance.AutoSyncTime = newtimer;
                            break;

                        case "KIOSKMODE":
                            Settings.Instance.KioskMode = keyitem.Value == "YES" ? true : false;
                            break;

                        case "AUTOSENDRESPONSES":
                            Settings.Instance.AutoSendResponses = keyitem.Value == "YES" ? true : false;
                            break;

                        case "SYNCNORESPONSES":
                            int syncResponses;
                            // The floor is 10: "5" becomes 10, and an unparsable value also gives
                            // 10.
                            Settings.Instance.SyncNoResponses = int.TryParse(keyitem.Value, out syncResponses) ? syncResponses : 10;
                            if (Settings.Instance.SyncNoResponses < 10)
                                Settings.Instance.SyncNoResponses = 10;
                            break;

                        case "SYNCBATTERY":
                            int battPercent;
                            // The floor is 50: "30" becomes 50, and an unparsable value also gives
                            // 50.
                            Settings.Instance.BatteryPercent = int.TryParse(keyitem.Value, out battPercent) ? battPercent : 50;
                            if (Settings.Instance.BatteryPercent < 50)
                                Settings.Instance.BatteryPercent = 50;
                            break;

                        case "USESURVEYSETTINGS":
                            Settings.Instance.UseSurveySettings = keyitem.Value == "YES" ? true : false;
                            break;

                        case "TIMEOUTONIDLE":
                            Settings.Instance.UseIdleTimeout = keyitem.Value == "YES" ? true : false;
                            break;

                        case "TIMEOUTIDLETIME":
                            int idletimeout;
                            // No floor is applied here; an unparsable value becomes 0.
                            Settings.Instance.IdleTimeout = int.TryParse(keyitem.Value, out idletimeout) ? idletimeout : 0;
                            break;

                        case "SUBMITPARTIAL":
                            Settings.Instance.SubmitPartial = keyitem.Value == "YES" ? true : false;
                            break;

                        case "AUTOSUBMITLAST":
                            Settings.Instance.AutoSubmitLast = (keyitem.Value == "YES") ? true : false;
                            break;

                        case "AUTOSUBMITTIME":
                            int autosubmittime;
                            // As with the idle timeout, an unparsable value becomes 0 and nothing
                            // is clamped.
                            Settings.Instance.AutoSubmitTime = int.TryParse(keyitem.Value, out autosubmittime) ? autosubmittime : 0;
                            break;

                        // This key and HIDESUBMITMESSAGE both write SubmitMessageType, but only a
                        // "YES" writes it, so a later "NO" on the other key keeps the type chosen.
                        // When both are "YES", whichever is enumerated later decides.
                        case "DIFFERENTSUBMITMESSAGE":
                            if (keyitem.Value == "YES")
                                Settings.Instance.SubmitMessageType = SubmitMessage.eCustom;
                            break;
                        case "HIDESUBMITMESSAGE":
                            if (keyitem.Value == "YES")
                                Settings.Instance.SubmitMessageType = SubmitMessage.eNone;
                            break;
                        case "SUBMITMESSAGE":
                            Settings.Instance.SubmitMessage = keyitem.Value;
                            break;

                        case "TIMEOUTMESSAGETIME":
                            int mtime;
                            Settings.Instance.TimeoutMessageTime = int.TryParse(keyitem.Value, out mtime) ? mtime : 0;
                            break;

                        case "TIMEOUTMESSAGE":
                            Settings.Instance.TimeoutMessage = keyitem.Value;
                            break;
                        case "DEMOMODE":
                            Settings.Instance.DemoMode = (keyitem.Value == "YES" ? true : false);
                            break;

                        case "USESUBSSERVER":
                            // Only the exact text "True" turns this on; "true" or "YES" leave it
                            // false.
                            Settings.Instance.UseSubsServer = (keyitem.Value == "True" ? true : false);
                            break;
                       
                        case "URL":
                            string url = keyitem.Value;
                            if(url.Contains("//"))
                            {
                                // Substring starts at the index of "//", so the two slashes are
                                // part of the kept text and "https:" + "//x" joins correctly.
                                var protocol = url.Substring(url.IndexOf("//"));
                                var scope = (url.StartsWith("https") ? "https" : "http");

                                Settings.Instance.Url = scope + ":" + protocol;
                            }
                            else
                            {
                                Settings.Instance.Url = url;
                            }
                            break;

                        case "STATISTICSDAYS":
                            int days;
                            Settings.Instance.StatisticsDays = ((int.TryParse(keyitem.Value, out days) ? days : 0));
                            // StatsDoDelete is set whenever the key is present, even when the day
                            // count fails to parse and becomes 0.
                            Settings.Instance.StatsDoDelete = true;
                            break;

						case "DISABLEAPPTIMEOUT":
							// The sense is inverted: a "NO" for disabling enables the app timeout,
							// and any other value, including "YES", disables it.
							Settings.Instance.EnableAppTimeout = keyitem.Value == "NO" ? true : false;
							break; 
                    }

                }
            }
            catch (Exception ex)
            {
                DrabeTor.Error("UpgradeSettings: Exception importing new settings ", ex);
            }
            finally
            {
                // Save new Settings file.
                Settings.Instance.Save();
            }
        }
        #endregion Settings Upgrade
        #region User Upgrade

        /// <summary>
        /// Uses the same marker pattern as the settings migration, with UsersBackup.txt. All users
        /// are added first, UsersData is saved once, and only then is the old file backed up and
        /// deleted. An exception in between is logged and leaves the old file in place for a later
        /// run.
        /// </summary>
        private void UpgradeUsersFile()
        {
            try
            {
                string strOldUsers = System.IO.Path.Combine(AppData.DataFolder, SurveyManager.__OLD_USERS_FILE);
                string strUsersBackup = System.IO.Path.Combine(AppData.DataFolder, "UsersBackup.txt");

                // Check if upgrade has already been done. If backup of old file exists then no need to upgrade.
                if (System.IO.File.Exists(strOldUsers) && !System.IO.File.Exists(strUsersBackup))
                {
                    var oldUsers = LoadOldUsers();
                    foreach (var u in oldUsers)
                    {
                        CyveNex.UsersData.Instance.AddUser(u, false);
                    }

                    CyveNex.UsersData.Instance.SaveData();

                    System.IO.File.Copy(strOldUsers, strUsersBackup);
                    System.IO.File.Delete(strOldUsers);
                }
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Exception upgrading Users File", ex);
            }
        }

        /// <summary>
        /// Reads comma-separated lines of username, hashed password, user id and encrypted
        /// password, with optional fields for the URL, the subs-server flag, the certificate serial
        /// and the certificate public key. Lines with fewer than four fields are skipped, and each
        /// user gets a fresh Guid Id. A missing file gives an empty list. On an exception, the
        /// users parsed so far are returned.
        /// </summary>
        public List<CyveNex.User> LoadOldUsers()
        {
            List<CyveNex.User> lstUsers = new List<CyveNex.User>();
            try
            {
                string strFile = System.IO.Path.Combine(AppData.DataFolder, SurveyManager.__OLD_USERS_FILE);

                // Read the entire file
                string s = string.Empty;

                if (File.Exists(strFile) == false)
                    return lstUsers;

                using (StreamReader sr = new StreamReader(strFile))
                {
                    s = sr.ReadToEnd();
                }
                DrabeTor.Info("User data length:" + s.Length);

                // On Android, Environment.Newline fails to capture the line terminator? 
                // This fixes the issue and should work with both Android and Windows.
                s = s.Replace(System.Environment.NewLine, "\n");
                // Every '\r' is removed before splitting, so no field keeps a trailing carriage
                // return from a CRLF line ending.
                s = s.Replace("\r", string.Empty);

                string[] lines = s.Split('\n');
                foreach (string l in lines)
                {
                    string[] parts = l.Split(',');
                    if (parts.Length >= 4)
                    {
                        var u = new CyveNex.User()
                        {
                            Id = Guid.NewGuid(),
                            Username = parts[0],
                            HashedPassword = parts[1],
                            UserId = parts[2],
                            EncryptedPassword = parts[3],
                            Url = string.Empty,
                            FromSubsServer = null,
                            CertificateSerial = string.Empty,
                            CertificatePublicKey = string.Empty,
                        };

                        if (parts.Length >= 6)
                        {
                            bool fromSubsServer = false;
                            if (bool.TryParse(parts[5], out fromSubsServer))
                            {
                                u.FromSubsServer = fromSubsServer;
                                u.Url = parts[4];
                            }
                        }

                        // With eight or more fields, the seventh and eighth become the certificate
                        // values; any fields beyond the eighth are ignored.
                        if (parts.Length >= 8)
                        {
                            u.CertificateSerial = parts[6];
                            u.CertificatePublicKey = parts[7];
                        }

                        lstUsers.Add(u);
                    }
                }

            }
            catch (Exception ex)
            {
                DrabeTor.Error("Upgrade Users: Exception reading old users file", ex);
            }
            return lstUsers;
        }

        #endregion
        #region Stats Upgrade

        /// <summary>
        /// The order here differs from the other migrations: the backup is copied before loading.
        /// This is needed because LoadOldStats deletes Statistics.txt in its finally block, so
        /// copying afterwards would find no file. Parsed rows are written through StatsFile.Write.
        /// </summary>
        private void UpgradeStatsFile()
        {
            try
            {
                //read old statistics file and import
                string strOldStats = System.IO.Path.Combine(AppData.DataFolder, "Statistics.txt");
                string strStatsBackup = System.IO.Path.Combine(AppData.DataFolder, "StatsBackup.txt");

                // Check if upgrade has already been done. If backup of old file exists then no need to upgrade.
                if (System.IO.File.Exists(strOldStats) && !System.IO.File.Exists(strStatsBackup))
                {
                    System.IO.File.Copy(strOldStats, strStatsBackup);
                    var oldStats = LoadOldStats();
                    StatsFile.Write(oldStats);
                    // LoadOldStats has normally deleted the file already; File.Delete does not
                    // throw for a missing file, so this line is harmless either way.
                    System.IO.File.Delete(strOldStats);
                }
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Exception upgrading Stats File", ex);
            }
        }

        /// <summary>
        /// Expects six comma-separated fields per line: date, time, user, survey name, type and
        /// count. A blank or short line is skipped; any other malformed line stops the whole read,
        /// so lines before it are returned and the rest are lost. The file is deleted in finally
        /// whether or not parsing succeeded.
        /// </summary>
        public List<Statistic> LoadOldStats()
        {
            string strFile = System.IO.Path.Combine(AppData.DataFolder, "Statistics.txt");
            List<Statistic> lstStats = new List<Statistic>();
            try
            {
                if (System.IO.File.Exists(strFile))
                {
                    string[] lines = System.IO.File.ReadAllLines(strFile);
                    foreach (string s in lines)
                    {
                        string[] parts = s.Split(',');
                        if (parts.Length < 6)
                            continue;
                        Statistic stat = new Statistic();
                        // Convert.ToDateTime uses the current culture, so the date and time text
                        // must match the device's date format; a mismatch throws and ends the
                        // loop.
                        stat.Date = Convert.ToDateTime(parts[0] + " " + parts[1]);
                        stat.User = parts[2];
                        stat.SurveyName = parts[3];
                        // Only "C" after trimming counts as completed; any other text, including
                        // an empty field, is recorded as partial.
                        stat.Type = (parts[4].Trim() == "C" ? StatType.Completed : StatType.Partial);
                        stat.Count = Convert.ToInt32(parts[5]);
                        lstStats.Add(stat);
                    }

                }
            }
            catch (Exception ex)
            {
                DrabeTor.Error("LoadOldStats Exception", ex);
            }
            finally
            {
                // Delete old file
                File.Delete(strFile);
            }
            return lstStats;
        }

        #endregion
        /// <summary>
        /// Creates the shared SurveyManager on the first read and returns that same object
        /// afterwards.
        /// </summary>
        public static SurveyManager Instance
        {
            get
            {
                if (instance == null)
                    instance = new SurveyManager();

                return instance;
            }
        }

        /// <summary>
        /// Startup sequence; the order matters. The folder check and asset copy come first, then
        /// the version comparison and any migration, and only then Settings.Load and
        /// UsersData.Start, so the load sees what ImportSettings saved. An exception is logged and
        /// skips every later step.
        /// </summary>
        public void Initialise()
        {
            try
            {
                DrabeTor.Info("Start");

                LogDeviceInfo();

                string version = AppData.Version;
                // Check Folders Exist
                string strDataFolder = AppData.DataFolder;

                DrabeTor.Info("VERSION:" + version);
                DrabeTor.Info("Data Folder:" + strDataFolder);

                bool copyInstallFiles = false;
                // A missing folder is created empty, which then also triggers the install copy
                // below.
                if (!Directory.Exists(strDataFolder))
                {
                    DrabeTor.Info("Directory does not exist =" + strDataFolder);
                    //Folder does not exist so This is first run
                    Directory.CreateDirectory(strDataFolder);
                }

                // Check if data folder is empty. This is the case when
                // apps are upgraded. Windows and Android behave differently.
                if (Directory.GetDirectories(strDataFolder).Length == 0)
                {
                    // Any data folder without sub-folders counts as a fresh install, whether it
                    // was just created or not. The version check below is then skipped, so
                    // Version.txt is first written on a later start, when oldVersion reads as ""
                    // and UpgradeSettings does nothing.
                    copyInstallFiles = true;
                }

                if (copyInstallFiles)
                    CopyInstallFiles();

                CopyUpgradeFiles();

                // Check Version Number to see if we need to upgrade
                string VersionFile = Path.Combine(strDataFolder, "Version.txt");
                if (copyInstallFiles == false)
                {
                    string oldVersion = "";
                    try
                    {
                        // Only FileNotFoundException is handled here; any other read error reaches
                        // the outer catch and stops Initialise before the settings are loaded.
                        oldVersion = File.ReadAllText(VersionFile);
                        // A leading non-digit is dropped, so "v4.2" is compared as "4.2". An empty
                        // file is compared as "", like a missing one.
                        if (oldVersion.Length > 0 && !((char.IsDigit(oldVersion.ToCharArray()[0]) == true)))
                        oldVersion = oldVersion.Remove(0, 1);
                    }
                    catch (FileNotFoundException)
                    {
                        DrabeTor.Info("Version file not found");
                    }

                    // The comparison is exact, so any difference, including a downgrade, rewrites
                    // Version.txt. Only an old version beginning "4." leads to the file
                    // migrations.
                    if (oldVersion != version)
                    {
                        // Upgrade version
                        DrabeTor.Info("UPGRADE VERSION " + oldVersion + " TO " + version + ".");
                        File.Delete(VersionFile);
                        File.WriteAllText(VersionFile, version);

                        // This must run before Settings.Instance.Load below, so the values
                        // imported and saved here are the ones that get loaded.
                        UpgradeSettings(oldVersion, version);
                    }
                }

                // Read Settings and Users
                Settings.Instance.Load();
                CyveNex.UsersData.Instance.Start();

                // This change is made in memory only and is not saved here.
                if(AppData.Branding.ShowDemoSurveys == false)
                    Settings.Instance.DemoMode = false;

                if (Settings.Instance.DemoMode == true)
                {
                    DrabeTor.Info("GetDemoVersion:TRUE");
                }
                else
                {
                    DrabeTor.Info("GetDemoVersion:FALSE");
                    // Per-user folders are prepared only outside demo mode.
                    SolvaTix.FolderHelper.SetupUserFolders();
                }

                DrabeTor.Info("Survey Manager Initialise complete");
            }
            catch (Exception ex)
            {
                DrabeTor.Error("SURVEY MANAGER INITIALISE", ex);
            }
        }

        /// <summary>
        /// Returns false in demo mode. Otherwise it returns true unless RememberMe is set and
        /// RetrieveLogin succeeds. It repeats the branding rule from Initialise, so demo mode is
        /// forced off here as well when demo surveys are hidden.
        /// </summary>
        public static bool ShouldGoToLogin()
        {
            if (AppData.Branding.ShowDemoSurveys == false)
                Settings.Instance.DemoMode = false;

            bool gotologin = false;
            if (Settings.Instance.DemoMode == true)
            {
                DrabeTor.Info("Demo mode is enables. Showing Survey List.");
                gotologin = false;
            }
            else
            {
                if (Settings.Instance.RememberMe == false)
                {
                    DrabeTor.Info("Demo mode is false. RememberMe  not enabled. Going to Login page.");
                    gotologin = true;
                }
                else if (Settings.Instance.RememberMe == true)
                {
                    if (SolvaTix.Utils.Locator.Login.RetrieveLogin() == false)
                    {
                        DrabeTor.Info(" RememberMe enabled but cannot retrieve login details. Going to Login page.");
                        gotologin = true;
                    }
                    else
                    {
                        DrabeTor.Info("RememberMe enabled and login retrieved from Settings. Going straight to Survey List.");
                        gotologin = false;
                    }
                }
            }
            return gotologin;
        }

        /// <summary>
        /// Empty here; because it is virtual, a subclass can supply device logging, and Initialise
        /// calls it before anything else.
        /// </summary>
        public virtual void LogDeviceInfo()
        {
        }

        /// <summary>
        /// Sorts the surveys by display name using CompareNatural. If sorting throws, the error is
        /// logged and the list is returned in whatever order it then holds.
        /// </summary>
        public List<CyveNex.SurveyData> GetListSurveys()
        {
            // Read Surveys from Data folder and Partials folder
            List<CyveNex.SurveyData> surveys = GetSurveys(SolvaTix.FolderHelper.SurveyFolder);

            if (surveys.Count > 0)
            {
                try
                {
                    surveys.Sort(
                        delegate (CyveNex.SurveyData a, CyveNex.SurveyData b)
                        {
                            return CompareNatural(a.displayname, b.displayname);
                        }
                    );
                }
                catch (Exception ex)
                {
                    DrabeTor.Error("Exception while sorting surveys: " + ex, null);
                }
            }
            return surveys;
        }

        /// <summary>
        /// Candidate names are the sub-folders of the given folder joined with the partials
        /// sub-folders that contain files; Union drops exact duplicates. The existence, pause and
        /// .msf checks, and each entry's folder path, use FolderHelper.SurveyFolder rather than the
        /// folder argument. The partials folder is created first so the GetDirectories call on it
        /// does not fail.
        /// </summary>
        public List<CyveNex.SurveyData> GetSurveys(string folder)
        {
            List<CyveNex.SurveyData> surveys = new List<CyveNex.SurveyData>();
            if (Directory.Exists(folder))
            {
                if (!System.IO.Directory.Exists(SolvaTix.FolderHelper.PartialsFolder))
                    System.IO.Directory.CreateDirectory(SolvaTix.FolderHelper.PartialsFolder);
                var surveyFolder = folder;

                var surveyFolders = Directory.GetDirectories(surveyFolder).Select(Path.GetFileName)
                                    .Union(Directory.GetDirectories(SolvaTix.FolderHelper.PartialsFolder)
                                    .Where(d => Directory.GetFiles(d).Any()).Select(Path.GetFileName));
                var folderList = new List<string>(surveyFolders);


                // Surveys are sub-folders in the main folder
                foreach (string f in folderList)
                {
                    try
                    {
                        // Names starting with "~" are skipped entirely.
                        if (!f.StartsWith("~"))//We don't wana start on temp folders
                        {
                            var hasPartials = System.IO.Directory.Exists(Path.Combine(SolvaTix.FolderHelper.PartialsFolder, f)) && System.IO.Directory.GetFiles(Path.Combine(SolvaTix.FolderHelper.PartialsFolder, f)).Length > 0;
                            var surveyPaused = SolvaTix.FolderHelper.SurveyPaused(Path.Combine(SolvaTix.FolderHelper.SurveyFolder, f));
                            var hasMsf = Directory.Exists(Path.Combine(SolvaTix.FolderHelper.SurveyFolder, f)) && Directory.GetFiles(Path.Combine(SolvaTix.FolderHelper.SurveyFolder, f), "*.msf").Count() > 0;
                            // A survey is listed when it has partial files, or when it is not
                            // paused and has at least one .msf file. For example, a paused survey
                            // with no partials is hidden, while a folder that exists only under
                            // partials is listed with the folder name as its name.
                            if (hasPartials == true || (surveyPaused == false && hasMsf == true))
                            {
                                // Some Surveys may not have an msf file because response has been recorded
                                // and MSF has been deleted. In such cases, survey name is the same as the folder name.
                                var surveyName = f;
                                string msf = string.Empty;
                                if (Directory.Exists(Path.Combine(SolvaTix.FolderHelper.SurveyFolder, f)))
                                {
                                    // FirstOrDefault gives null when the survey folder exists but
                                    // has no .msf file, so msf is then null rather than empty;
                                    // when the folder is absent, msf stays empty.
                                    msf = new List<string>(System.IO.Directory.GetFiles(Path.Combine(SolvaTix.FolderHelper.SurveyFolder, f), "*.msf")).FirstOrDefault();
                                    //..get the name from the msf.
                                    surveyName = SolvaTix.FolderHelper.Name(Path.Combine(SolvaTix.FolderHelper.SurveyFolder, f));
                                    if (string.IsNullOrWhiteSpace(surveyName))//If for whatever reason we dont find a name for the survey, use the folder name
                                    {
                                        surveyName = f;
                                    }
                                }

                                CyveNex.SurveyData s = new CyveNex.SurveyData
                                {
                                    folder = Path.Combine(SolvaTix.FolderHelper.SurveyFolder, f),
                                    name = surveyName,
                                    displayname = SurveyManager.GetDisplayName(surveyName),
                                    msf = msf,
                                    HasPartials = hasPartials
                                };

                                surveys.Add(s);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one folder is logged and skips only that folder; the loop
                        // continues with the rest.
                        DrabeTor.Error("Exception in GetSurveys", ex);
                    }
                }
            }
            return surveys;
        }

        /// <summary>
        /// Removes a leading "sn", turns underscores into spaces and upper-cases the first
        /// character, so "snmy_survey" becomes "My survey". Null or whitespace input is returned
        /// unchanged.
        /// </summary>
        public static string GetDisplayName(string str)
        {
            if (!(string.IsNullOrWhiteSpace(str)))
            {

                if (str.StartsWith("sn"))
                {
                    str = str.Substring(2);
                }

                str = str.Replace('_', ' ');

                str = str.Substring(0, 1).ToUpper() + str.Substring(1);
            }

            return str;
        }

        /// <summary>
        /// On Android, copies the Help, About and Statistics web pages from the app assets into the
        /// data folder on every start. Other platforms copy nothing and still get true. Failures
        /// are logged and return false; Initialise ignores the result.
        /// </summary>
        public bool CopyUpgradeFiles()
        {
            bool retval = false;
            try
            {
                if (AppData.Platform == SymeMex.Platform.DeviceType.Android)
                {
                    SolvaTix.FolderHelper.CopyAssetToData("WebPages/Help", "WebPages/Help");
                    SolvaTix.FolderHelper.CopyAssetToData("WebPages/About", "WebPages/About");
                    SolvaTix.FolderHelper.CopyAssetToData("WebPages/Statistics", "WebPages/Statistics");
                }
                retval = true;
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Exception while copying new files", ex);
                retval = false;
            }
            return retval;
        }
        
        /// <summary>
        /// Copies an app asset to a file path, doing nothing when bOnlyIfNotExist is true and the
        /// target already exists. The asset is opened before the old target is deleted, so a
        /// missing asset leaves the existing file untouched. Exceptions reach the caller.
        /// </summary>
        public virtual void CopyAssetFile(string strfile, string fileto, bool bOnlyIfNotExist)
        {
            if (!File.Exists(fileto) || !bOnlyIfNotExist)
            {
                byte[] buffer = new byte[SolvaTix.Constants.BUFFER_SIZE];
                using (System.IO.Stream sout = SolvaTix.AssetManager.Open(strfile))
                {
                    if (System.IO.File.Exists(fileto))
                        System.IO.File.Delete(fileto);
                    using (BinaryWriter sw = new BinaryWriter(System.IO.File.Open(fileto, FileMode.Create)))
                    {
                        int iread;
                        // Copies in BUFFER_SIZE chunks until Read returns 0; the final zero-length
                        // Write adds nothing.
                        do
                        {
                            iread = sout.Read(buffer, 0, SolvaTix.Constants.BUFFER_SIZE);
                            sw.Write(buffer, 0, iread);
                        }
                        while (iread > 0);
                    }
                }
            }
        }
        
        /// <summary>
        /// Copies the default Settings.xml only when none exists, and on Android copies the demo
        /// surveys when demo mode is on. During Initialise this runs before Settings.Instance.Load,
        /// so DemoMode reflects whatever Settings.Instance holds at that point. Errors are logged
        /// and return false.
        /// </summary>
        public virtual bool CopyInstallFiles()
        {
            bool success = false;
            try {
				string strfile_to = string.Empty;
                strfile_to = Path.Combine(AppData.DataFolder, "Settings.xml");
                CopyAssetFile("Settings.xml", strfile_to, true);

                // Copy demo surveys only on first installation of the app.
                if (AppData.Platform == SymeMex.Platform.DeviceType.Android && Settings.Instance.DemoMode)
                {
                    SolvaTix.FolderHelper.CopyAssetToData("DemoSurveys/DemoSurvey1", "DemoSurveys/DemoSurvey1");
                    SolvaTix.FolderHelper.CopyAssetToData("DemoSurveys/DemoSurvey2", "DemoSurveys/DemoSurvey2");
                }

                success = true;
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Exception while copying new files", ex);
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Only stored versions starting with "4." are migrated, in the order settings, users,
        /// statistics. Each step catches its own errors and has its own backup marker, so one
        /// failure does not stop the others.
        /// </summary>
        private void UpgradeSettings(string oldVersion, string newVersion)
        {
            if (oldVersion.StartsWith("4."))
            {
                UpgradeSettingsFile();
                UpgradeUsersFile();
                UpgradeStatsFile();
            }
        }

        /// <summary>
        /// True only in demo mode when no survey is listed. It calls GetListSurveys, which reads
        /// the disk and may create the partials folder.
        /// </summary>
        public bool UsePackedSurveys()
        {
            bool retval = false;

            if (Settings.Instance.DemoMode == true
                && GetListSurveys().Count == 0)
            {
                retval = true;
            }

            return retval;
        }

        //Compares two strings that might have numbers in them so that 'Survey 2' comes before 'Survey 10'.
        public static int CompareNatural(string strA, string strB)
        {
            // Walks both strings run by run. Text runs are compared case-insensitively in the
            // current culture, and digit runs are compared by numeric value after skipping leading
            // zeros. For example, in "Survey 2" against "Survey 10", the text "Survey " ties, then
            // 2 is less than 10, giving -1.
            int iA = 0;
            int iB = 0;
            // This helps if the files are 'tied', meaning that the compared strings are equal such as Survey56 and 
            // Survey056. These strings would be equal so we break the tie via this secondary comparison.
            int sortOrderTieBreaker = 0;
            try
            {
                while (iA < strA.Length && iB < strB.Length)
                {
                    bool isDigitA = char.IsDigit(strA, iA);
                    bool isDigitB = char.IsDigit(strB, iB);
                    // When one side is at a digit and the other is not, at position 0 in both
                    // strings the whole strings are compared by culture; anywhere later, the digit
                    // side sorts first.
                    if (isDigitA != isDigitB)
                    {
                        if (iA == 0 && iB == 0) // Files do not start with a digit 
                            return string.Compare(strA, strB, StringComparison.CurrentCultureIgnoreCase);

                        return isDigitA ? -1 : 1;
                    }
                    else if (!isDigitA && !isDigitB)
                    {
                        // The current character is known to be a non-digit, so each text run is
                        // extended from the next position up to the next digit or the end of the
                        // string.
                        int nEndA = iA + 1, nEndB = iB + 1;
                        while (nEndA < strA.Length && !char.IsDigit(strA, nEndA)) // Keep going until the next number in strA
                            nEndA++;
                        while (nEndB < strB.Length && !char.IsDigit(strB, nEndB)) // Keep going until the next number in strB
                            nEndB++;

                        int cmp = string.Compare(strA.Substring(iA, nEndA - iA), strB.Substring(iB, nEndB - iB), StringComparison.CurrentCultureIgnoreCase);
                        if (cmp != 0)
                            return cmp;
                        iA = nEndA;
                        iB = nEndB;
                    }
                    else // Both are digits
                    {
                        // Leading zeros are skipped. bTrimmed becomes true once a nonzero digit is
                        // found; if it stays false, the run held only zeros.
                        bool bTrimmedA = false, bTrimmedB = false;

                        // The next for loops mimic TrimStart("0") but without all the extra overhead 
                        // and garbage collection (which is quite heavy in this particular methods)
                        do
                        {
                            if (strA[iA] != '0')
                                bTrimmedA = true;
                            else
                                iA++;
                        }
                        while (!bTrimmedA && iA < strA.Length && char.IsDigit(strA, iA));

                        do
                        {
                            if (strB[iB] != '0')
                                bTrimmedB = true;
                            else
                                iB++;
                        }
                        while (!bTrimmedB && iB < strB.Length && char.IsDigit(strB[iB]));

                        // A zero run sorts before a nonzero one, so "a0" against "a5" gives -1.
                        if (bTrimmedA != bTrimmedB) // Numbers are different zero
                            return bTrimmedA ? 1 : -1;
                        else if (bTrimmedA && bTrimmedB) // Both are nonzero, compare them 
                        {
                            // Digits are compared pairwise, and diff records the first digit that
                            // differs. A run that continues after the other ends is the larger
                            // number regardless of diff: in "12" against "9", diff is -1, but A
                            // still has a digit left, so the result is 1.
                            int countDifference = 0, diff = 0;
                            while (iA < strA.Length && char.IsDigit(strA[iA]) &&
                                   iB < strB.Length && char.IsDigit(strB[iB]))
                            {
                                if (strA[iA] != strB[iB] && diff == 0)
                                    diff = strA[iA] < strB[iB] ? -1 : 1;
                                iA++;
                                iB++;
                                countDifference++;
                            }
                            isDigitA = iA < strA.Length && char.IsDigit(strA[iA]);
                            isDigitB = iB < strB.Length && char.IsDigit(strB[iB]);

                            if (isDigitA != isDigitB)
                                return isDigitA ? 1 : -1;
                            else if (diff != 0)
                                return diff;
                        }

                        // Records the first index skew left by leading zeros. In "Survey056"
                        // against "Survey56", A ends at 9 and B at 8, so the tie-breaker is -1 and
                        // the string with more zeros sorts first.
                        if (iA != iB && sortOrderTieBreaker == 0)
                            sortOrderTieBreaker = iA > iB ? -1 : 1;
                    }
                }

                // When all compared runs tie but one string has text left, the shorter one sorts
                // first, so "Survey" against "Survey 2" gives -1.
                if (iA < strA.Length || iB < strB.Length)
                    return iA < strA.Length ? 1 : -1;
            }
            catch (Exception e)
            {
                // An exception, for example from a null argument, is logged, and the result then
                // falls back to the tie-breaker or 0.
                DrabeTor.Error("Exception: Failed to compare: " + strA + ", " + strB, e);
            }

            // The tie-breaker decides only when no run differed, so strings that are numerically
            // equal still get a stable order.
            if (sortOrderTieBreaker != 0)
                return sortOrderTieBreaker;

            return 0;
        }
    }
}
