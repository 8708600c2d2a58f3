/*
 * Runs an interview through the native Interviewer engine. Each engine call marshals the survey
 * file, the current InterviewData state, a target string, the logged-in user and SiteId into
 * unmanaged structs. Navigated then reads the returned page, settings and new state, and turns the
 * navigation code into either a page to show or an event raised through DispatchAdapter for the
 * survey screen. A closing code stores the response through StoreResponse, which ends the survey
 * in the engine and writes the responses file, the attachment list, the e-mail alerts and the
 * completion stats into the survey folder. Partials and sleep saves snapshot the same state
 * through SurveySaveFile, and Finish clears it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using CyveNex;
using SolvaTix;
using SymeMex.Operations.Services;
using SymeMex.UI;
using WebServer;

namespace SymeMex.Models
{
    /// <summary>
    /// The survey being taken: opens its survey file, pages it through the Interviewer engine and stores
    /// each finished response in the survey folder for the next sync.
    /// </summary>
    public class SurveyViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing field of SiteId, which goes into every engine call through SurveyData.
        /// </summary>
        private string _siteId = string.Empty;

        #region Events

        public event EventHandler<object> ShowSiteId;
        public event EventHandler DemoSurveySubmit;
        public event EventHandler StartTimer;
        public event EventHandler StopTimer;
        public event EventHandler ErrorSurvey;
        public event EventHandler SuccessSurvey;
        public event EventHandler ResetSurvey;
        public event EventHandler<RunJavascriptEventArgs> RunJavascript;
        public event EventHandler<HandleClickEventArgs> HandleClick;
        public event EventHandler ShowSavePartialSurveyDialog;
        public event EventHandler<SetupRecorderEventArgs> SetupRecorder;
        public event EventHandler StartRecording;
        public event EventHandler StopRecordingAndSave;

        #endregion Events

        #region Properties

        public Screen EnteringFrom { get; set; }
        public int TimerPauseCount { get; set; }

        public string Surveyname { get; private set; }
        public string Surveyfoldername { get; private set; } = string.Empty;
        public string Surveyfilename { get; private set; } = string.Empty;

        /// <summary>
        /// The engine's state of the interview in progress; empty when none is running.
        /// </summary>
        public string InterviewData { get; set; } = string.Empty;
        public string RecordId { get; private set; } = string.Empty;

        public string SiteId
        {
            get { return _siteId; }
            set
            {
                _siteId = value;
                RaisePropertyChanged("SiteId");
            }
        }

        public bool RequiresSiteId { get; set; }
        public bool LoadingAutoSave { get; private set; }
        public bool HasPartial { get; private set; }
        public string PartialSaveName { get; set; } = string.Empty;

        public int CurrentPage { get; private set; }
        public int NumPages { get; private set; }
        /// <summary>
        /// CurrentPage comes from the engine, and the first page is 1.
        /// </summary>
        public bool OnPageOne => CurrentPage <= 1;
        /// <summary>
        /// True on the last page or beyond it; NumPages is set only from results that have pages.
        /// </summary>
        public bool OnAutoSubmit => CurrentPage >= NumPages;

        public bool CloseAfter { get; private set; }
        public bool AutoRecord { get; private set; }
        /// <summary>
        /// The same flag as AutoRecord: the survey's auto-record setting both allows the recording
        /// and starts it.
        /// </summary>
        public bool CanRecordAudio => AutoRecord;
        public bool RecordingBarVisible { get; set; }
        public bool HasAudioFile { get; set; }
        public string RecordingVar => "SurveyRecording_1";

        public int TimeoutRunningSurvey { get; private set; }
        public bool UseAutoSubmit { get; private set; }
        public int TimeoutAutoSubmitSurvey { get; private set; }
        public bool SubmitPartial { get; private set; }

        public MediaData MediaData { get; set; }
        public AttachmentsDict<string, string> Attachments { get; set; } = new AttachmentsDict<string, string>();

        #endregion Properties

        #region Opening and paging

        /// <summary>
        /// Gets a survey ready for the survey screen: a new interview, or the saved state of an auto-save or a
        /// partial. Sets RequiresSiteId when a new interview must first be given a site id.
        /// </summary>
        public bool OpenSurvey(string surveyName, string folderName, string surveyData, bool bLoadingAutoSave, AttachmentsDict<string, string> attachments, bool bLoadingSavedPartial, string partialFileName)
        {
            Surveyname = surveyName;
            // FindSurveyFile returns null when nothing matches; the folder then stays as given, so
            // the partials service still receives a folder.
            Surveyfilename = FindSurveyFile(folderName, surveyName);
            Surveyfoldername = Surveyfilename != null ? Path.GetDirectoryName(Surveyfilename) : folderName;
            // A non-empty surveyData means a saved interview is being resumed; an empty one means
            // a new interview.
            InterviewData = surveyData ?? string.Empty;
            Attachments = attachments ?? new AttachmentsDict<string, string>();
            LoadingAutoSave = bLoadingAutoSave;
            HasPartial = bLoadingSavedPartial;
            PartialSaveName = partialFileName ?? string.Empty;
            SiteId = string.Empty;
            RequiresSiteId = false;
            CurrentPage = 1;
            MediaData = null;
            HasAudioFile = false;
            EnteringFrom = Screen.SelectSurvey;
            Utils.Locator.Partials.SurveyName = surveyName;
            Utils.Locator.Partials.SurveyFolder = Surveyfoldername;

            if (Surveyfilename == null)
            {
                DrabeTor.Info("No survey file for " + surveyName + " in " + folderName);
                return false;
            }
            // For a new interview, the engine is started once only to learn whether a site id is
            // required. The page it returns is dropped and InterviewData stays empty, so
            // StartSurvey starts the interview again later.
            if (string.IsNullOrWhiteSpace(InterviewData))
            {
                SURVEY_RESULT result;
                RequiresSiteId = CallEngine(Interviewer.Engine.StartSurvey, Surveyfilename, string.Empty, string.Empty, out result) == InterviewerCodes.ID_NAVIGATE_SYSTEM_ID;
            }
            // Also true when RequiresSiteId was set; the caller checks that flag.
            return true;
        }

        /// <summary>
        /// The survey file: name.msf in the folder or in its sub-folder of that name, else the folder's first .msf.
        /// </summary>
        internal static string FindSurveyFile(string folder, string name)
        {
            // Example: folder /s and name A try /s/A.msf, then /s/A/A.msf, then any .msf directly
            // in /s. The result is null when the folder is blank or missing, or holds no .msf.
            if (string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder))
                return null;
            foreach (string candidate in new[] { Path.Combine(folder, name + ".msf"), Path.Combine(folder, name, name + ".msf") })
            {
                if (File.Exists(candidate))
                    return candidate;
            }
            // Directory.GetFiles gives no guaranteed order, so with several .msf files the choice
            // does not follow the name.
            return Directory.GetFiles(folder, "*.msf").FirstOrDefault();
        }

        /// <summary>Starts a new interview and returns its first page (empty when there is no page to show).</summary>
        public string StartSurvey()
        {
            // A new interview starts with no attachments and an empty state.
            Attachments = new AttachmentsDict<string, string>();
            SURVEY_RESULT result;
            int code = CallEngine(Interviewer.Engine.StartSurvey, Surveyfilename, string.Empty, string.Empty, out result);
            return Navigated(code, result);
        }

        /// <summary>
        /// Hands the target of a page link or form (its URL query) to the engine and returns the page to show
        /// next, or an empty string when the page stays or another screen takes over.
        /// </summary>
        public string ContinueSurvey(string target)
        {
            SURVEY_RESULT result;
            // Hands the engine the current state; Navigated replaces it with the state that comes
            // back.
            int code = CallEngine(Interviewer.Engine.ContinueSurvey, Surveyfilename, InterviewData, target, out result);
            return Navigated(code, result);
        }

        /// <summary>
        /// A transfer from the page to another survey file of the same folder.
        /// </summary>
        public string LoadMSF(string msfName)
        {
            // Only the file name of msfName is kept, so the target always lies in the current
            // survey folder.
            Surveyfilename = Path.Combine(Surveyfoldername, Path.GetFileName(msfName));
            // The new survey starts from no state, and StartSurvey drops the attachments too.
            InterviewData = string.Empty;
            return StartSurvey();
        }

        private string Navigated(int code, SURVEY_RESULT result)
        {
            // Every engine string is read before any branch raises an event, since the next engine
            // call can invalidate them.
            string html = Text(result.m_Html);
            // Results without pages leave the previous page count and timeouts in place.
            if (result.m_numPages > 0)
            {
                ReadSurveySettings(result);
            }
            string state = Text(result.m_InterviewerData);
            // An empty state keeps the previous InterviewData and RecordId, so a result without
            // state does not wipe the interview.
            if (state != string.Empty)
            {
                InterviewData = state;
                RecordId = Text(result.m_RecordId);
            }
            switch (code)
            {
                // The engine needs a site id before it goes on; the screen asks for it and the
                // page stays as it is.
                case InterviewerCodes.ID_NAVIGATE_SYSTEM_ID:
                    RequiresSiteId = true;
                    Raise(() => ShowSiteId?.Invoke(this, null));
                    return string.Empty;

                case InterviewerCodes.ID_NAVIGATE_CLOSE:
                    // Demo mode writes nothing. Otherwise the response is stored, and success or
                    // error is raised depending on whether StoreResponse succeeded.
                    if (Settings.Instance.DemoMode)
                    {
                        Raise(() => DemoSurveySubmit?.Invoke(this, EventArgs.Empty));
                    }
                    else if (StoreResponse(false))
                    {
                        Raise(() => SuccessSurvey?.Invoke(this, EventArgs.Empty));
                    }
                    else
                    {
                        Raise(() => ErrorSurvey?.Invoke(this, EventArgs.Empty));
                    }
                    return string.Empty;

                case InterviewerCodes.ID_NAVIGATE_SAVE:
                    Raise(() => ShowSavePartialSurveyDialog?.Invoke(this, EventArgs.Empty));
                    return string.Empty;

                case InterviewerCodes.ID_NAVIGATE_RESET:
                    Raise(() => ResetSurvey?.Invoke(this, EventArgs.Empty));
                    return string.Empty;

                // Only page moves return HTML; every other code returns an empty string, so the
                // caller keeps the current page.
                case InterviewerCodes.ID_NAVIGATE_NEXT:
                case InterviewerCodes.ID_NAVIGATE_BACK:
                case InterviewerCodes.ID_NAVIGATE_REDRAW_PAGE:
                    // The first page move with recording allowed sets up the bar. Later moves
                    // start the recording if the microphone is not already recording.
                    if (CanRecordAudio && !RecordingBarVisible)
                    {
                        Raise(() => SetupRecorder?.Invoke(this, new SetupRecorderEventArgs(AutoRecord)));
                    }
                    // The whole-survey recording runs in every interview, in kiosk mode once it has left page one.
                    else if (AutoRecord && (!Settings.Instance.KioskMode || !OnPageOne) && !Utils.Locator.Microphone.IsRecordingAudio)
                    {
                        Raise(() => StartRecording?.Invoke(this, EventArgs.Empty));
                    }
                    return html;

                default:
                    // Any other code, errors included, is logged with the engine message and
                    // reported as a survey error.
                    DrabeTor.Info("Survey engine returned " + code.ToString() + ": " + Text(result.m_Message));
                    Raise(() => ErrorSurvey?.Invoke(this, EventArgs.Empty));
                    return string.Empty;
            }
        }

        /// <summary>
        /// The survey's own timeouts (seconds) when Settings.UseSurveySettings is set, else those of the settings page (minutes).
        /// </summary>
        private void ReadSurveySettings(SURVEY_RESULT result)
        {
            CurrentPage = result.m_currentPage;
            NumPages = result.m_numPages;
            CloseAfter = result.m_bCloseAfter != 0;
            AutoRecord = result.m_bAutoRecord != 0;
            bool own = Settings.Instance.UseSurveySettings;
            // Example: with UseSurveySettings off, UseIdleTimeout on and IdleTimeout 5, the
            // running timeout is 300 seconds; with UseIdleTimeout off it is 0.
            TimeoutRunningSurvey = own ? result.m_ResetTimeout : (Settings.Instance.UseIdleTimeout ? Settings.Instance.IdleTimeout * 60 : 0);
            UseAutoSubmit = own ? result.m_AutoSubmit != 0 : Settings.Instance.AutoSubmitLast;
            // An AutoSubmitTime of 2 gives 120 seconds; the engine's own values are used as they
            // come.
            TimeoutAutoSubmitSurvey = own ? result.m_AutoSubmitTimeout : Settings.Instance.AutoSubmitTime * 60;
            SubmitPartial = own ? result.m_SubmitIncomplete != 0 : Settings.Instance.SubmitPartial;
        }

        #endregion Opening and paging

        #region Submitting and saving

        /// <summary>
        /// Submits the interview as it stands (after a timeout); the survey screen then starts a new one.
        /// </summary>
        public void SubmitSurvey()
        {
            if (!Settings.Instance.DemoMode)
            {
                // Stored as a forced, incomplete submit, and the result is not checked.
                StoreResponse(true);
            }
        }

        private bool StoreResponse(bool incomplete)
        {
            // The screen is asked to stop and save the whole-survey recording before the response
            // and its attachments are written.
            if (CanRecordAudio)
            {
                StopRecordingAndSave?.Invoke(this, EventArgs.Empty);
            }
            // Uses the current folder, survey file, state, attachments and RecordId.
            bool stored = StoreResponse(Surveyfoldername, Surveyfilename, InterviewData, Attachments, incomplete, RecordId);
            if (stored)
            {
                // A finished partial is no longer partial.
                if (HasPartial && !string.IsNullOrWhiteSpace(PartialSaveName))
                {
                    // On failure nothing here changes, so the partial and its flags remain for
                    // another try.
                    Utils.Locator.Partials.DeletePartialFile(Surveyfoldername, PartialSaveName);
                }
                PartialSaveName = string.Empty;
                HasPartial = false;
                LoadingAutoSave = false;
            }
            return stored;
        }

        /// <summary>
        /// Appends the response of an interview state to the survey's responses file (which starts with its
        /// GUID), lists its attachments in attachments.txt, writes its e-mail alerts beside them and counts
        /// the survey completed.
        /// </summary>
        internal bool StoreResponse(string folder, string surveyFile, string state, AttachmentsDict<string, string> attachments, bool incomplete, string recordId)
        {
            // MarshalString holds the native copies of the input strings. They and both buffers
            // are freed in finally on every path, including the early return and exceptions.
            MarshalString strings = new MarshalString();
            IntPtr pData = Marshal.AllocHGlobal(Marshal.SizeOf<SURVEY_DATA>());
            IntPtr pEnd = Marshal.AllocHGlobal(Marshal.SizeOf<END_SURVEY_RESULT>());
            try
            {
                // Attached files answer their questions even when the page script did not fill the field.
                string files = string.Join("&", attachments.Where(a => a.Key.EndsWith("_1"))
                    .Select(a => Uri.EscapeDataString(a.Key.Substring(0, a.Key.Length - 2)) + "=" + Uri.EscapeDataString("[file]" + Path.GetFileName(a.Value) + "[/file]")));
                // The list goes in as the engine's response argument.
                SURVEY_DATA data = SurveyData(strings, surveyFile, state, files);
                data.m_ForcedSubmit = incomplete ? 1 : 0;
                Marshal.StructureToPtr(data, pData, false);
                // Any code other than close returns false before any file is written.
                if (Interviewer.Engine.EndSurvey(pData, pEnd) != InterviewerCodes.ID_NAVIGATE_CLOSE)
                {
                    DrabeTor.Info("Survey engine could not end the response for " + surveyFile);
                    return false;
                }
                END_SURVEY_RESULT end = Marshal.PtrToStructure<END_SURVEY_RESULT>(pEnd);

                string responses = Path.Combine(folder, Constants.RESPONSES_FILE);
                // A new responses file starts with a fresh GUID, and each response is appended
                // after it.
                if (!File.Exists(responses))
                {
                    File.WriteAllText(responses, Guid.NewGuid().ToString());
                }
                File.AppendAllText(responses, Text(end.m_TextFile));

                // Only non-blank paths of existing files are listed, one per line, appended after
                // earlier entries.
                List<string> attachedFiles = attachments.Values.Where(f => !string.IsNullOrWhiteSpace(f) && File.Exists(f)).ToList();
                if (attachedFiles.Count > 0)
                {
                    File.AppendAllLines(Path.Combine(folder, Constants.ATTACHMENTS_FILE), attachedFiles);
                }

                List<CEmailAlert> alerts = new List<CEmailAlert>();
                // The engine returns a native array of m_NumEmailAlerts structs, and each one is
                // read at offset i times the struct size.
                for (int i = 0; i < end.m_NumEmailAlerts; i++)
                {
                    EmailAlertForMarshall alert = Marshal.PtrToStructure<EmailAlertForMarshall>(end.m_pEmailAlerts + i * Marshal.SizeOf<EmailAlertForMarshall>());
                    alerts.Add(new CEmailAlert { Address = Text(alert.m_Address), Subject = Text(alert.m_Subject), Body = Text(alert.m_Body), IsHtml = alert.m_IsHtml });
                }
                if (alerts.Count > 0)
                {
                    // Each response's alerts go to a new GUID-named file, so earlier alert files
                    // are not overwritten.
                    using (StreamWriter writer = new StreamWriter(Path.Combine(folder, Guid.NewGuid().ToString() + Constants.EMAIL_ALERTS_EXT)))
                    {
                        new XmlSerializer(typeof(List<CEmailAlert>)).Serialize(writer, alerts);
                    }
                }

                // Falls back to the folder's last path segment when FolderHelper gives no name.
                string statsName = FolderHelper.Name(folder);
                if (string.IsNullOrWhiteSpace(statsName))
                {
                    statsName = Path.GetFileName(folder);
                }
                Guid responseId;
                // An unparsable or empty recordId leaves Guid.Empty as the id.
                Guid.TryParse(recordId, out responseId);
                StatsFile.SetCompleted(responseId, statsName, UsersData.Instance.LoggedInUserName());
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, whether from the engine, the files or the stats, is logged and
                // reported as false.
                DrabeTor.Error("Exception storing response for " + surveyFile, ex);
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(pData);
                Marshal.FreeHGlobal(pEnd);
                strings.FreeMemory();
            }
        }

        /// <summary>
        /// Saves the interview as the partial named PartialSaveName.
        /// </summary>
        public bool SavePartialsData()
        {
            // As in StoreResponse, the recording is stopped and saved before the state is written.
            if (CanRecordAudio)
            {
                StopRecordingAndSave?.Invoke(this, EventArgs.Empty);
            }
            // Returns what SurveySaveFile.Save reports for the partial path built from the folder
            // and PartialSaveName.
            return SurveySaveFile.Save(CurrentState(), Utils.Locator.Partials.PartialPath(Surveyfoldername, PartialSaveName));
        }

        /// <summary>
        /// Called when the app goes to sleep: an interview in progress is saved so the next start can reopen it.
        /// </summary>
        public void SaveState()
        {
            // Nothing is saved when no interview is running or nobody is logged in; the state goes
            // to SurveySaveFile's default location.
            if (!string.IsNullOrWhiteSpace(InterviewData) && UsersData.Instance.LoggedInUser != null)
            {
                SurveySaveFile.Save(CurrentState());
            }
        }

        private SurveySaveState CurrentState()
        {
            // The snapshot holds the same values that OpenSurvey takes as arguments: name, folder,
            // state, attachments and partial name.
            return new SurveySaveState
            {
                CurrentUser = UsersData.Instance.LoggedInUser,
                SurveyName = Surveyname,
                SurveyFolderName = Surveyfoldername,
                SurveyStateData = InterviewData,
                Attachments = Attachments,
                PartialSaveName = PartialSaveName
            };
        }

        /// <summary>
        /// The survey screen is closing: nothing of this interview is left to restore.
        /// </summary>
        public void Finish()
        {
            // SiteId is not cleared here; OpenSurvey clears it for the next interview.
            InterviewData = string.Empty;
            Attachments = new AttachmentsDict<string, string>();
            PartialSaveName = string.Empty;
            HasPartial = false;
            LoadingAutoSave = false;
            RequiresSiteId = false;
            MediaData = null;
            HasAudioFile = false;
            // Deletes the saved sleep state, so the next start does not reopen this interview.
            SurveySaveFile.Delete();
        }

        #endregion Submitting and saving

        #region Page bridge, attachments and timers

        public string AttachmentsSavePath()
        {
            // CreateDirectory does nothing when the folder already exists.
            string path = Path.Combine(Surveyfoldername, "Attachments");
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// The script (a quoted string) a page element runs to call the app with this media action.
        /// </summary>
        public string MediaCall(MediaClickOptions option, string type, string name)
        {
            // Example: type image and name Q1 give 'jsBridge.invokeAction("<option>_image_Q1")',
            // where the option part is the option's string value. The outer single quotes make it
            // a string literal wherever it is placed.
            return "'jsBridge.invokeAction(\"" + option.GetStringValue() + "_" + type + "_" + name + "\")'";
        }

        public void DoRunJavascript(string script, bool touched)
        {
            // Raised directly on the caller's thread, unlike the navigation events, which go
            // through Raise.
            RunJavascript?.Invoke(this, new RunJavascriptEventArgs(script, touched));
        }

        /// <summary>
        /// A media button of the page (jsBridge.invokeAction or Media.click) was pressed.
        /// </summary>
        public void DoHandleClick(string selection)
        {
            // Empty selections are ignored.
            if (!string.IsNullOrEmpty(selection))
            {
                Raise(() => HandleClick?.Invoke(this, new HandleClickEventArgs(selection)));
            }
        }

        public void TryStartTimer()
        {
            // The timer belongs to the screen; this only raises the event.
            StartTimer?.Invoke(this, EventArgs.Empty);
        }

        public void TryStopTimer()
        {
            StopTimer?.Invoke(this, EventArgs.Empty);
        }

        #endregion Page bridge, attachments and timers

        #region Engine calls

        private static void Raise(Action raise)
        {
            // Every navigation and media-click event goes through DispatchAdapter.Invoke rather
            // than being raised in place.
            DispatchAdapter.Invoke(raise);
        }

        private int CallEngine(Func<IntPtr, IntPtr, int> call, string surveyFile, string state, string target, out SURVEY_RESULT result)
        {
            // Native strings and both buffers are freed in finally, after the result struct has
            // been copied out.
            MarshalString strings = new MarshalString();
            IntPtr pData = Marshal.AllocHGlobal(Marshal.SizeOf<SURVEY_DATA>());
            IntPtr pResult = Marshal.AllocHGlobal(Marshal.SizeOf<SURVEY_RESULT>());
            try
            {
                Marshal.StructureToPtr(SurveyData(strings, surveyFile, state, target), pData, false);
                int code = call(pData, pResult);
                // Copies the struct before pResult is freed; its string pointers still point into
                // engine memory, where Text reads them.
                result = Marshal.PtrToStructure<SURVEY_RESULT>(pResult);
                return code;
            }
            finally
            {
                Marshal.FreeHGlobal(pData);
                Marshal.FreeHGlobal(pResult);
                strings.FreeMemory();
            }
        }

        /// <summary>
        /// strings owns every native copy made here, so the caller must free it after the engine
        /// call.
        /// </summary>
        private SURVEY_DATA SurveyData(MarshalString strings, string surveyFile, string state, string response)
        {
            // The state goes in m_RawData and the target or attachment list in m_Response.
            // m_InterviewerData carries the logged-in user name and m_SiteId the site id, so both
            // travel with every call.
            return new SURVEY_DATA
            {
                m_FileName = strings.StringToPtr(surveyFile),
                m_RawData = strings.StringToPtr(state),
                m_Response = strings.StringToPtr(response),
                m_InterviewerData = strings.StringToPtr(UsersData.Instance.LoggedInUserName()),
                m_SiteId = strings.StringToPtr(SiteId),
                m_bUseSurveySettings = Settings.Instance.UseSurveySettings ? 1 : 0
            };
        }

        /// <summary>
        /// Engine strings stay valid until its next call, so they are read at once.
        /// </summary>
        private static string Text(IntPtr ptr)
        {
            // A zero pointer reads as an empty string, so an absent engine field never yields
            // null.
            return ptr == IntPtr.Zero ? string.Empty : MarshalString.StringFromNativeUtf8(ptr);
        }

        #endregion Engine calls
    }
}
