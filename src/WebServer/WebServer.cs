using System;
using System.Runtime.InteropServices;
using System.Linq;
using System.Web;
using System.Runtime.Serialization.Formatters.Binary;
using Android.OS;
using SolvaTix;

namespace WebServer
{
    /// <summary>
    /// Holds the Interviewer codes for the condition array passed from the Interviewer back into the WebServer C# code
    /// or the results of navigation calls inside the Interviewer.
    /// Only navigation codes are supported in the condition array.
    /// Any other codes passed in to the WithAction functions by the Interviewer will be ignored and ID_NAVIGATE_NO_ACTION can be used.
    /// When Interviewer calls the navigation functions the navigation constants defined here will be returned.
    /// </summary>
    public static class InterviewerCodes
    {
        /// <summary>
        /// Default code passed to Interviewer for Back navigation
        /// </summary>
        public const int ID_NAVIGATE_BACK = 20000;
        /// <summary>
        /// Default code passed to Interviewer for Reset navigation
        /// </summary>
        public const int ID_NAVIGATE_RESET = 20001;
        /// <summary>
        /// Default code passed to Interviewer for Next navigation
        /// </summary>
        public const int ID_NAVIGATE_NEXT = 20002;
        /// <summary>
        /// Default code passed to Interviewer for Close navigation
        /// </summary>
        public const int ID_NAVIGATE_CLOSE = 20003;
        /// <summary>
        /// Default code passed to Interviewer for Save navigation
        /// </summary>
        public const int ID_NAVIGATE_SAVE = 20004;
        /// <summary>
        /// Default code passed to Interviewer for Reset page navigation
        /// </summary>
        public const int ID_NAVIGATE_RESET_PAGE = 20005;
        /// <summary>
        /// Default code passed to Interviewer for Print navigation
        /// </summary>
        public const int ID_NAVIGATE_PRINT = 20006;
        /// <summary>
        /// Default code passed to Interviewer for Error navigation
        /// </summary>
        public const int ID_NAVIGATE_ERROR = 20007;
        /// <summary>
        /// Default code passed to Interviewer for No Action navigation
        /// </summary>
        public const int ID_NAVIGATE_NO_ACTION = 20008;
        /// <summary>
        /// Default code passed to Interviewer for Quota failed navigation
        /// </summary>
        public const int ID_NAVIGATE_QUOTA_FAILED = 20009;
        /// <summary>
        /// Default code passed to Interviewer for User ID navigation
        /// </summary>
        public const int ID_NAVIGATE_USER_ID = 20010;
        /// <summary>
        /// Default code passed to Interviewer for System ID navigation
        /// </summary>
        public const int ID_NAVIGATE_SYSTEM_ID = 20011;
        /// <summary>
        /// Default code passed to Interviewer for User and System ID navigation
        /// </summary>
        public const int ID_NAVIATE_USER_AND_SYSTEM_IDS = 20012;
        /// <summary>
        /// Default code passed to Interviewer for Load Data failed navigation
        /// </summary>
        public const int ID_NAVIGATE_LOAD_DATA_FAILED = 20013;
        /// <summary>
        /// Default code passed to Interviewer for Load Raw failed navigation
        /// </summary>
        public const int ID_NAVIGATE_LOAD_RAW_FAILED = 20014;
        /// <summary>
        /// Default code passed to Interviewer for File not found navigation
        /// </summary>
        public const int ID_NAVIGATE_FILE_NOT_FOUND = 20015;
        /// <summary>
        /// Default code passed to Interviewer for File too large navigation
        /// </summary>
        public const int ID_NAVIGATE_FILE_TOO_LARGE = 20016;
        /// <summary>
        /// Default code passed to Interviewer for Not a Survey file navigation
        /// </summary>
        public const int ID_NAVIGATE_NOT_A_SURVEY_FILE = 20017;
        /// <summary>
        /// Default code passed to Interviewer for Invalid publish navigation
        /// </summary>
        public const int ID_NAVIGATE_INVALID_PUBLISH_TYPE = 20018;
        /// <summary>
        /// Default code passed to Interviewer for Old survey navigation
        /// </summary>
        public const int ID_NAVIGATE_OLD_SURVEY = 20019;
        /// <summary>
        /// Default code passed to Interviewer for Quotas full navigation
        /// </summary>
        public const int ID_NAVIGATE_QUOTAS_FULL = 20020;
        /// <summary>
        /// Default code passed to Interviewer for Invalid question navigation
        /// </summary>
        public const int ID_NAVIGATE_INVALID_QUESTION = 20021;
        /// <summary>
        /// Default code passed to Interviewer for Fatal errord navigation
        /// </summary>
        public const int ID_NAVIGATE_FATAL_ERROR = 20022;
        /// <summary>
        /// Default code passed to Interviewer for transfer navigation
        /// </summary>
        public const int ID_NAVIGATE_TRANSFER = 20023;
        /// <summary>
        /// Internal code only used for redraw navigation
        /// </summary>
        public const int ID_NAVIGATE_REDRAW_PAGE = 20024;
        /// <summary>
        /// Internal code only used for display error navigation
        /// </summary>
        public const int ID_NAVIGATE_DISPLAY_ERROR = 20025;
        /// <summary>
        /// Internal code only used for interviewer ID navigation
        /// </summary>
        public const int ID_NAVIGATE_INTERVIEWER_ID = 20027;
        /// <summary>
        /// Internal code only used for interviewer and user ID navigation
        /// </summary>
        public const int ID_NAVIGATE_INTERVIEWER_AND_USER_IDS = 20028;
        /// <summary>
        /// Internal code only used for interviewer and system ID navigation
        /// </summary>
        public const int ID_NAVIGATE_INTERVIEWER_AND_SYSTEM_IDS = 20029;
        /// <summary>
        /// Internal code only used for interviewer, user and system ID navigation
        /// </summary>
        public const int ID_NAVIGATE_ALL_THREE_IDS = 20030;
    }

    /// <summary>
    /// Wrapper struct for the current survey.
    /// Defines all the information that needs to be passed around the various parts of the WebServer.
    /// </summary>
    public struct SURVEY_DATA
    {
        /// <summary>
        /// IntPtr reference to WinJS.String
        /// </summary>
        [MarshalAs(UnmanagedType.SysUInt)]
        public IntPtr m_FileName;

        /// <summary>
        /// IntPtr reference to object[] object
        /// </summary>
        [MarshalAs(UnmanagedType.SysUInt)]
        public IntPtr m_Response;

        /// <summary>
        /// Interviewer ID
        /// </summary>
        [MarshalAs(UnmanagedType.SysUInt)]
        public IntPtr m_InterviewerData; // SUPPORT STAFF ID

        /// <summary>
        /// IntPtr reference to css::CArrayPackByte
        /// </summary>
        [MarshalAs(UnmanagedType.SysUInt)]
        public IntPtr m_RawData;

        /// <summary>
        /// User ID
        /// </summary>
        [MarshalAs(UnmanagedType.SysUInt)]
        public IntPtr m_UserId;

        /// <summary>
        /// System ID
        /// </summary>
        [MarshalAs(UnmanagedType.SysUInt)]
        public IntPtr m_SiteId;

        /// <summary>
        /// IntPtr reference to unmanaged string
        /// </summary>
        [MarshalAs(UnmanagedType.SysUInt)]
        public IntPtr m_Password;

        /// <summary>
        /// IntPtr reference to panel data
        /// </summary>
        [MarshalAs(UnmanagedType.SysUInt)]
        public IntPtr m_PanelData;

        /// <summary>
        /// FMS flags
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int m_FmsFlags;

        /// <summary>
        /// Set if this is a forced submit (0 false, 1 true)
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int m_ForcedSubmit;

        /// <summary>
        /// Set if this is a forced autosubmit (0 false, 1 true)
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int m_AutoSubmitTimeout;

        /// <summary>
        /// Uses the surveys own settings (0 false, 1 true)
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int m_bUseSurveySettings;
    }

    /// <summary>
    /// Wrapper struct for the current end survey result
    /// </summary>
    struct END_SURVEY_RESULT
    {
        /// <summary>
        /// IntPtr reference to Email message data
        /// </summary>
        [MarshalAs(UnmanagedType.SysUInt)]
        public IntPtr m_EmailMsg;

        /// <summary>
        /// IntPtr reference to RDF data
        /// </summary>
        [MarshalAs(UnmanagedType.SysUInt)]
        public IntPtr m_RdfData;

        /// <summary>
        /// IntPtr reference to seeded data
        /// </summary>
        [MarshalAs(UnmanagedType.SysUInt)]
        public IntPtr m_SeededData;

        /// <summary>
        /// IntPtr reference to panel data
        /// </summary>
        [MarshalAs(UnmanagedType.SysUInt)]
        public IntPtr m_PanelData;

        /// <summary>
        /// IntPtr reference to text file data
        /// </summary>
        [MarshalAs(UnmanagedType.SysUInt)]
        public IntPtr m_TextFile;

        /// <summary>
        /// Number of email alerts (in m_pEmailAlerts)
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int m_NumEmailAlerts;

        /// <summary>
        /// IntPtr reference to email alerts data
        /// </summary>
        [MarshalAs(UnmanagedType.SysUInt)]
        public IntPtr m_pEmailAlerts;
    }

    /// <summary>
    /// One email alert for the unmanaged side. END_SURVEY_RESULT.m_NumEmailAlerts counts these
    /// through m_pEmailAlerts. The fields are raw pointers, so serializing the struct copies only
    /// the pointer values, not the text they point to.
    /// </summary>
    [Serializable]
    public struct EmailAlertForMarshall
    {
        /// <summary>
        /// Pointer to the address text. Its memory and lifetime are managed outside this struct.
        /// </summary>
        [MarshalAs(UnmanagedType.SysUInt)]
        public IntPtr m_Address;

        [MarshalAs(UnmanagedType.SysUInt)]
        public IntPtr m_Subject;

        [MarshalAs(UnmanagedType.SysUInt)]
        public IntPtr m_Body;

        /// <summary>
        /// UnmanagedType.Bool marshals this as a 4-byte integer, not a 1-byte value. Both sides
        /// must agree on that layout.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool m_IsHtml;
    }
}
