/*
 * Collects the app's file, folder and extension names, the support upload endpoint, the web
 * content type and encoding, and a few numeric defaults in one static class, so every layer builds
 * paths and settings from the same values.
 */
using System;

namespace SolvaTix
{
    public static class Constants
    {
        public const string APPLICATION_NAME = "SymeMex Anywhere";
        /// <summary>
        /// RESPONSE_EXT matches the extension of RESPONSES_FILE, so both name plain .txt files.
        /// </summary>
        public const string RESPONSES_FILE = "responses.txt";
        public const string RESPONSE_EXT = ".txt";
        public const string EMAIL_ALERTS_EXT = ".EmailAlerts";
        public const string ATTACHMENTS_FILE = "attachments.txt";
        public const string INDEX_FILE = "index";
        public const string SURVEYS_FOLDER = "Surveys";
        public const string RESULTS_FOLDER = "Results";
        public const string PARTIALS_FOLDER = "Partials";
        public const string DEMO_FOLDER_NAME = "Default";
        public const string USERS_FOLDER = "Users";
        public const string DOWNLOAD_FOLDER = "Download";
        public const string PROGRAM_DOWNLOAD_FOLDER = "DownloadProgram";
        public const string JSINT_FOLDER = "JSInterviewer";
        public const string JSINT_VERSION = "0";
        public const int DEVICE_WIDTH = 500;
        public const string VERSION_FILE = "Version.ini";
        public const string NAME_FILE = "Name.ini";
        public const string PAUSED_FILE = "Paused.ini";
        public const string SERVER_PATH_FILE = "ServerPath.ini";
        public const string SETTINGS_FILE = "Settings.xml";
        public const string SupportURL = "https://logsubmit.talvefen.com/SupportUpload.svc";
        public const string mimeType = "text/html";
        public const string encoding = "UTF-8";
        public const int DEFAULT_AUTOSYNC_MIN_TIME = 10;
        /// <summary>
        /// Unlike DEFAULT_AUTOSYNC_MIN_TIME, this timeout default is held as a string, so any
        /// numeric use has to parse it first.
        /// </summary>
        public const string _DEFAULT_TIMEOUT = "10";
        public const int _TIME_LOGIN = 60;
        public const int BUFFER_SIZE = 65535;
        public const int LocationIntent = 99;

        public enum UpdateGoToScreen
        {
            GoToLogin,
            GoToNowhere,
            GoToFinished
        }
    }
}
