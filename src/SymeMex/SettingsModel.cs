/*
 * Keeps app settings in one shared Settings object that persists as XML in the device data folder.
 * Settings.Instance starts with built-in defaults. Load replaces it with the deserialized file, or
 * with fresh defaults when the file is missing or unreadable. Save writes whatever Instance
 * currently holds. SettingsWriter does the file work and always serializes the static Instance,
 * not the object Save was called on.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace SymeMex
{
    public sealed class Settings
    {
        #region Properties

        public static Settings Instance { get; private set; } = new Settings();

        [NonSerialized]
        private bool bDemoMode = true;

        // timing 
        public int AutoSyncTime { get; set; } = 10;
        public bool AutoSendResponses { get; set; } = true;
        public int SyncNoResponses { get; set; } = 10;
        public int BatteryPercent { get; set; } = 10;

        // survey settings
        public bool UseSurveySettings { get; set; } = true;
        public bool KioskMode { get; set; } = false;
        /// <summary>
        /// Reads true only when the brand allows demo surveys and the stored flag is set, so XML
        /// serialization writes this combined value to the file.
        /// </summary>
        public bool DemoMode { get => AppData.Branding.ShowDemoSurveys && bDemoMode; set => bDemoMode = value; }
        // updated of app
        public bool UseSubsServer { get; set; } = false;

        // idle settings
        public bool UseIdleTimeout { get; set; } = false;
        public int IdleTimeout { get; set; } = 10;
        public int AutoSubmitTime { get; set; } = 10;
        public bool SubmitPartial { get; set; } = false;
        public bool AutoSubmitLast { get; set; } = false;
        public SubmitMessage SubmitMessageType { get; set; }
        public string SubmitMessage { get; set; } = string.Empty;
        public int TimeoutMessageTime { get; set; } = 10;
        public string TimeoutMessage { get; set; } = string.Empty;
        public string Url { get; set; } = string.Empty;
        public string SupportUrl { get; set; } = SolvaTix.Constants.SupportURL;
        public int StatisticsDays { get; set; } = 14;
        public bool StatsDoDelete { get; set; } = false;
        public bool EnableBiometrics { get; set; } = false;
        public bool EnableAppTimeout { get; set; } = true;
        public Guid BiometricsUser { get; set; } = Guid.Empty;
        public bool RememberMe { get; set; } = false;
        public Guid RememberMeUser { get; set; } = Guid.Empty;
        public bool LogVerbose { get; set; } = false;

        #endregion

        // empty
        private Settings()
        {
        }

        /// <summary>
        /// Loads settings from the XML Settings file.
        /// </summary>
        public void Load()
        {
            // Assigns the static property, so callers must read Settings.Instance afterwards;
            // references taken before Load keep pointing at the old object.
            Instance = SettingsWriter.Load();
            if (Instance == null)
            {
                Instance = new Settings();
            }
        }

        /// <summary>
        /// Saves the current settings to the settings file
        /// </summary>
        public void Save()
        {
            SettingsWriter.Save();
        }

        public bool FileExists()
        {
            return SettingsWriter.FileExists();
        }

    }

    public static class SettingsWriter
    {
        /// <summary>
        /// Name of the settings file inside AppData.DataFolder, shared by FileExists, Load and
        /// Save.
        /// </summary>
        public const string __SETTINGS_FILE = "Settings.xml";

        public static bool FileExists()
        {
            return File.Exists(Path.Combine(AppData.DataFolder, __SETTINGS_FILE));
        }
        /// <summary>
        /// Returns null when the file is absent or deserialization throws; the error is logged
        /// rather than propagated.
        /// </summary>
        public static Settings Load()
        {
            Settings settings = null;
            try
            {
                string file = Path.Combine(AppData.DataFolder, __SETTINGS_FILE);
                if (File.Exists(file))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(Settings));
                    using (StreamReader sr = new StreamReader(file))
                    {
                        settings = (Settings)serializer.Deserialize(sr);
                    }
                }
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Exception reading users file", ex);
            }

            return settings;
        }

        /// <summary>
        /// Unlike Load, this catches nothing: IO and serialization exceptions reach the caller, and
        /// true is returned only after the write completes.
        /// </summary>
        public static bool Save()
        {
            string path = AppData.DataFolder;
            // Creates the data folder on first save so that File.Create does not fail on a missing
            // directory.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            string filename = Path.Combine(path, SettingsWriter.__SETTINGS_FILE);
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }

            XmlSerializer serializer = new XmlSerializer(typeof(Settings));
            FileStream os = File.Create(filename);
            serializer.Serialize(os, Settings.Instance);
            os.Close();

            return true;
        }

    }

}
