using System.ServiceModel;
using System.CodeDom.Compiler;
using SolvaTix;
using Android;
using Android.Content.PM;
using Android.App;
using Android.OS;
using Android.Content;
using SymeMex;
using SymeMex.Droid;
namespace CyveNex
{
    public static class SyncMessageConstants
    {
        public const int WM_USER = 0x400;

        public const int WM_USER_EXIT = (WM_USER + 3000);
        public const int WM_USER_LOGIN = (WM_USER + 3001);
        public const int WM_USER_LOGOUT = (WM_USER + 3002);
        public const int WM_USER_RESULTS = (WM_USER + 3003);
        public const int WM_USER_PRESENT_SURVEY = (WM_USER + 3004);
        public const int WM_USER_SURVEY_UPDATE = (WM_USER + 3006);
        public const int WM_USER_STARTUP = (WM_USER + 3007);
        public const int WM_USER_CLEAR_SETTINGS = (WM_USER + 3100 + 22); // (4146)
        public const int WM_USER_REMOTE_LOGIN = (WM_USER + 3100 + 26);
        public const int WM_USER_REMOTE_LOGOUT = (WM_USER + 3100 + 27);

        public const int WM_USER_EXIT_SUCCESS = (WM_USER + 3100);
        public const int WM_USER_LOGIN_SUCCESS = (WM_USER + 3100 + 1);
        public const int WM_USER_LOGIN_FAILED = (WM_USER + 3100 + 101);
        public const int WM_USER_LOGOUT_SUCCESS = (WM_USER + 3100 + 2);
        public const int WM_USER_RESULTS_SUCCESS = (WM_USER + 3100 + 3);
        public const int WM_USER_PRESENT_SURVEY_SUCCESS = (WM_USER + 3100 + 4);
        public const int WM_USER_SURVEY_UPDATE_SUCCESS = (WM_USER + 3100 + 6);
        public const int WM_USER_STARTUP_SUCCESS = (WM_USER + 3100 + 7);
        public const int WM_USER_CLEAR_SETTINGS_SUCCESS = (WM_USER + 3100 + 23); // (4147)
        public const int WM_USER_REMOTE_LOGIN_START_SUCCESS = (WM_USER + 3100 + 28);
        public const int WM_USER_REMOTE_LOGOUT_START_SUCCESS = (WM_USER + 3100 + 29);
        public const int WM_USER_DOWNLOAD_KEY_START_SUCCESS = (WM_USER + 3100 + 38);

        public const int WM_USER_SURVEY_UPDATE_FOUND = (WM_USER + 3100 + 8);
        public const int WM_USER_SURVEY_UPDATE_COMPLETE = (WM_USER + 3100 + 9);
        public const int WM_USER_SURVEY_UPDATE_NO_CONNECTION = (WM_USER + 3100 + 10);
        public const int WM_USER_SURVEY_UPDATE_FAILED = (WM_USER + 3100 + 18);
        public const int WM_USER_SURVEY_UPDATE_LOGIN_FAILED = (WM_USER + 3100 + 19);
        public const int WM_USER_SURVEY_UPDATE_TIMEOUT = (WM_USER + 3100 + 37); // (4161)
        public const int WM_USER_RESULTS_FOUND = (WM_USER + 3100 + 11);
        public const int WM_USER_RESULTS_COMPLETE = (WM_USER + 3100 + 12);
        public const int WM_USER_RESULTS_NO_CONNECTION = (WM_USER + 3100 + 13);
        public const int WM_USER_RESULTS_UPLOAD_FAILED = (WM_USER + 3100 + 20);
        public const int WM_USER_RESULTS_UPLOAD_LOGIN_FAILED = (WM_USER + 3100 + 21);
        public const int WM_USER_RESULTS_UPLOAD_MISSING_SURVEY = (WM_USER + 3100 + 36); // (4160)
        public const int WM_USER_CLEAR_SETTINGS_COMPLETE = (WM_USER + 3100 + 24);
        public const int WM_USER_CLEAR_SETTINGS_FAILED = (WM_USER + 3100 + 25);
        public const int WM_USER_REMOTE_LOGIN_SUCCESS = (WM_USER + 3100 + 30);
        public const int WM_USER_REMOTE_LOGIN_FAILED = (WM_USER + 3100 + 31);
        public const int WM_USER_REMOTE_LOGIN_NO_CONNECTION = (WM_USER + 3100 + 32);
        public const int WM_USER_REMOTE_LOGIN_INVALID_USER = (WM_USER + 3100 + 414); // (4538)
        public const int WM_USER_REMOTE_LOGIN_URL_NOT_SET = (WM_USER + 3100 + 415); // (4539)
        public const int WM_USER_REMOTE_LOGOUT_SUCCESS = (WM_USER + 3100 + 33);
        public const int WM_USER_REMOTE_LOGOUT_FAILED = (WM_USER + 3100 + 34);
        public const int WM_USER_REMOTE_LOGOUT_NO_CONNECTION = (WM_USER + 3100 + 35);
        public const int WM_USER_DOWNLOAD_KEY_SUCCESS = (WM_USER + 3100 + 39);
        public const int WM_USER_DOWNLOAD_KEY_FAILED = (WM_USER + 3100 + 40);
        public const int WM_USER_DOWNLOAD_KEY_NO_CONNECTION = (WM_USER + 3100 + 41);
        public const int WM_USER_LOGIN_NO_USERS_FILE = (WM_USER + 3100 + 14);
        public const int WM_USER_LOGIN_NO_SETTINGS_FILE = (WM_USER + 3100 + 15);
        public const int WM_USER_NOT_LOGGED_IN = (WM_USER + 3100 + 16);
        public const int WM_USER_EXIT_COMPLETE = (WM_USER + 3100 + 201); // (4325)
        public const int WM_USER_CANCELLED = (WM_USER + 3100 + 202); // (4326)

        public const int WM_USER_SETTINGS_START = (WM_USER + 3100 + 300); // (4424)
        public const int WM_USER_SETTINGS_CANCEL = (WM_USER + 3100 + 301); // (4425)
        public const int WM_USER_SETTINGS_START_SUCCESS = (WM_USER + 3100 + 400); // (4524)
        public const int WM_USER_SETTINGS_START_FAILED = (WM_USER + 3100 + 401); // (4525)
        public const int WM_USER_SETTINGS_UPDATING_USERS = (WM_USER + 3100 + 410); // (4534)
        public const int WM_USER_SETTINGS_UPDATING_SETTINGS = (WM_USER + 3100 + 411); // (4535)
        public const int WM_USER_SETTINGS_UPDATE_COMPLETE_SUCCESS = (WM_USER + 3100 + 412); // (4536)
        public const int WM_USER_SETTINGS_UPDATE_COMPLETE_FAILED = (WM_USER + 3100 + 413); // (4537)
    }

    namespace WebServices
    {

        public enum ServerCapability
        {
            EmailAlerts
        }

        public enum REPLY_CODES
        {
            CONNECTION_FAILURE = -1,
            SUCCESS = 0,
            UNKNOWNFAILURE,
            LOGINFAILED,
            SURVEYMISSING,
            UNZIPFAILED,
            FAILEDWRITINGWEBHOSTFILE,
            UNAUTHORIZEDACCESS,
            SURVEYZIPMISSING,
            VERSIONWRONG,
            PASSWORDDECRYPTIONFAILED,
            PARTIALSUCCESS,
            FILETOOLARGE,
            USER_DISABLED,
            USER_MOVED,
            FILE_ZERO_LENGTH
        }
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
public interface WebServiceSurveysSoap
{
    ServiceFileDetails[] GetSurveysAvailable(string PDAuser, string Username, string Password, out bool LoginSuccess);

    int GetSurveysAvailable2(string PDAuser, string Username, string Password, out NewServiceFileDetails[] filedetails);

    ServiceFileDetails[] GetSurveysAvailableType(string PDAuser, string Username, string Password, int SurveyType, out bool LoginSuccess);

    int GetSurveysAvailableType2(string PDAuser, string Username, string Password, int SurveyType, out NewServiceFileDetails[] filedetails);

    byte[] GetSurvey(string PDAuser, string Username, string Password, string Folder, string ZipName, out bool LoginSuccess);

    int GetSurvey2(string PDAuser, string Username, string Password, string Folder, out byte[] bfile);

    byte[] GetSurveySection(string PDAuser, string Username, string Password, string Folder, string ZipName, string Version, int Start, int Length, out bool LoginSuccess);

    int GetSurveySection2(string PDAuser, string Username, string Password, string Folder, string Version, int Start, int Length, out byte[] bfile);

    bool UploadResults(string PDAuser, string Username, string Password, string Folder, string ZipName, byte[] contents, out bool LoginSuccess);

    int UploadResultsDeviceId2(string PDAuser, string Username, string DeviceId, string Password, string Folder, byte[] contents);

    int UploadAttachIt(string PDAuser, string Username, string Password, string DeviceId, string Folder, string SurveyId, int nType, byte[] contents);

    int GetEncryptionKey(string PDAuser, string Username, string Password, out string Serial, out string PublicKey);

    // SINGLE SIGN ON OPERATIONS
    int IntGetEncryptionKey(string Username, string EncryptedPassword, out string Serial, out string PublicKey);

    bool IntUserLogin(string Username, string EncryptedPassword, string DeviceId, bool ForceLogin, out int ErrorCode, out string Message);

    bool IntUserLogout(string Username, string EncryptedPassword, string DeviceId, out int ErrorCode);

    int IntGetSurveysAvailable(string Username, string EncryptedPassword, string DeviceId, out SurveyInfo[] filedetails);

    int IntGetSurvey(string Username, string Password, string Folder, string ServerPath, string ZipName, int WebHostVersion, out byte[] bfile);

    int IntGetSurveySection(string Username, string Password, string Folder, string ServerPath, string ZipName, int WebHostVersion, string Version, int Start, int Length, out byte[] bfile);

    void ResultsFileDelete(System.Guid uploadGuid, string DeviceId);

    bool IntGetMissingResultSections(string Folder, string ResponseId, int filesize, int SectionsCount, out int[] MissingSections, out int ErrorCode);

    void GetCapabilities(out CyveNex.WebServices.ServerCapability[] capabilities, out int errorCode);
}
