/*
 * Gathers each user's stored survey responses into zipped result files and uploads them to the
 * sync server in chunks. SendResults starts a run through UploadResults. UploadResults handles the
 * logged-in user first through EnumerateAUser, and handles the other users through SyncOtherUsers
 * only when that first run ends in SUCCESS or SURVEYMISSING. For each user, CopyOutResponse turns
 * every survey folder's responses*.txt into a GUID-named text file, RSA-encrypting its survey
 * blocks when the user has a certificate, and ZipResultsFiles packs it with attachments and
 * email-alert files into the Results folder. UploadResponseFiles then asks the server which chunks
 * of each zip are missing, sends them and deletes the zip on success, while the locked static
 * strSurveysMissing list carries rejected survey IDs out to GetMissingSurvey.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

using SymeMex.Localisation;
using SymeMex.Operations.Enums;
using SymeMex.Droid;

using CyveNex;
using CyveNex.WebServices;

using SolvaTix;

namespace SymeMex.Operations.Services
{
    /// <summary>
    /// All members are static, so a run keeps its state only in locals, ref parameters and the
    /// shared strSurveysMissing list.
    /// </summary>
    public class ResultsUploadService : BaseService
    {
        /// <summary>
        /// Marks the start of each survey block in a responses file. CopyOutResponse splits data at
        /// these markers, and CountResponsesInFile falls back to counting them when a file has no
        /// DATA_TAG.
        /// </summary>
        const string SURVEY_TAG = "***START SURVEY DATA***";
        const string DATA_TAG = "<DATA>";
        const string ENCRYPT_TAG = "<ENCRYPT>";
        /// <summary>
        /// The 15-character prefix "&lt;ENCRYPT&gt;&lt;DATA&gt;" (9 + 6). When it sits directly
        /// before a SURVEY_TAG, CopyOutResponse includes it in the replaced range, so the old
        /// prefix is overwritten rather than kept in front of the new one.
        /// </summary>
        const string BOTH_TAGS = ENCRYPT_TAG + DATA_TAG;

        /// <summary>
        /// Holds the survey IDs that the server answered with SURVEYMISSING for the logged-in user.
        /// UploadResults clears it at the start of a run, UploadResponseFiles adds to it without
        /// duplicates, and GetMissingSurvey drains it one ID at a time, with every access locked on
        /// the list itself.
        /// </summary>
        static List<string> strSurveysMissing = new List<string>();

        /// <summary>
        /// Asks the server for its capability list and reports whether EmailAlerts is in it. A
        /// non-success code or any exception yields false, and UploadResponseFiles then holds back
        /// a file with email alerts as VERSIONWRONG. This is called once for each such file.
        /// </summary>
        static bool ServerSupportsEmailAlerts(SyncServiceClient client)
        {
            bool supported = false;

            int retCode = 0;

            try
            {
                ServerCapability[] caps = new ServerCapability[] { };

                client.GetCapabilities(out caps, out retCode);

                if (retCode != (int)REPLY_CODES.SUCCESS)
                {
                    supported = false;
                }
                else
                {
                    supported = new List<ServerCapability>(caps).Contains(ServerCapability.EmailAlerts);
                }
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Exception whilst requesting server capabilities. ", ex);
                supported = false;
            }

            return supported;
        }

        /// <summary>
        /// Checks that the server supports the recommended multipart upload protocol
        /// </summary>
        /// <returns>True if server supports this protocol</returns>
        static bool GetMissingChunks(SyncServiceClient client, User userInfo, ResponsesIndexEntry indexLine, int filesize, int numChunks, out int[] missingChunks, out REPLY_CODES replyCode)
        {
            // Returns true only when the call itself returns true, the server code is SUCCESS and
            // a non-null array came back. An empty array with true means the server listed no
            // missing chunks, which UploadResponseFiles handles as a separate case.
            bool bSupported = false;
            missingChunks = null;
            int iRetCode = 0;
            replyCode = REPLY_CODES.UNKNOWNFAILURE;

            try
            {
                bSupported = client.IntGetMissingResultSections(
                    indexLine.SurveyId.ToString(),      // string strSurveyID, 
                    indexLine.ResponseGuid.ToString(),  // string strFilename,  
                    filesize,                           // int iFileSize,
                    numChunks,                          // int numchunks,
                    out missingChunks,                  // out int[] missingparts,
                    out iRetCode)                       // out int ResultCode
                    && iRetCode == (int)REPLY_CODES.SUCCESS
                    && missingChunks != null;

                // replyCode takes the server's code whenever the call returns, even when
                // bSupported is false, so the caller can tell a connection failure from a plain
                // lack of support. If the call throws, replyCode stays UNKNOWNFAILURE.
                replyCode = (REPLY_CODES)iRetCode;
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Exception whilst getting missing chunks. Probably not a version of the server which supports multi-part uploads", ex);
            }
            return bSupported;
        }

        /// <summary>
        /// Sends one chunk of a zip with the user's name and encrypted password, the response GUID,
        /// the device ID and the survey ID, and returns the server's code. An exception leaves the
        /// result at UNKNOWNFAILURE.
        /// </summary>
        static REPLY_CODES ServerUploadResults(SyncServiceClient client, UserInfo userInfo, ResponsesIndexEntry indexLine, int chunk, int numchunks, byte[] data)
        {
            var wsRetCode = REPLY_CODES.UNKNOWNFAILURE;

            try
            {
                int serverRetVal = 0;

                // Without a device ID nothing is sent and UNKNOWNFAILURE is returned, which
                // UploadResponseFiles treats as a stopping failure.
                if (string.IsNullOrWhiteSpace(DeviceId.Instance.GetDeviceId()))
                {
                    wsRetCode = REPLY_CODES.UNKNOWNFAILURE;
                    DrabeTor.Info("ServerUploadResults: Device ID cannot be found: not syncing.");
                }
                else
                {
                    DrabeTor.Info("UploadFile: attempting to use new version of IntUploadResults");
                    // The metadata string carries only the case count taken from the index entry.
                    client.IntUploadResultsWithMetaData(
                        userInfo.UserName,
                        userInfo.EncryptedPassword,
                        indexLine.ResponseGuid.ToString(),
                        DeviceId.Instance.GetDeviceId(),
                        indexLine.SurveyId.ToString(),
                        (int)DataType.Xml,                                              // We send up zipped XML
                        data,
                        MetaData(indexLine.Count).ToString(),
                        chunk,
                        numchunks,
                        out serverRetVal);

                    wsRetCode = (REPLY_CODES)serverRetVal;
                }
            }
            catch (Exception ex)
            {
                DrabeTor.Error("DoSendFilePart: Exception whilst sending file part. Check server version", ex);
            }

            return wsRetCode;
        }

        /// <summary>
        /// Tells the server that the zip for this response GUID was deleted locally after upload.
        /// Failures are only logged, so they never change the upload result.
        /// </summary>
        static void DeletedFileNotify(SyncServiceClient client, UserInfo userInfo, ResponsesIndexEntry indexLine)
        {
            try
            {
                DrabeTor.Info("UploadFile: Notifying server of deletion: " + indexLine.ResponseGuid.ToString() + "," + DeviceId.Instance.GetDeviceId());
                client.ResultsFileDelete(indexLine.ResponseGuid, DeviceId.Instance.GetDeviceId());
            }
            catch (Exception ex)
            {
                DrabeTor.Error("UploadFile: Exception whilst notifying server of deleted file. Check server version", ex);
            }
        }

        /// <summary>
        /// True once SyncModel reports that no sync is running.
        /// </summary>
        static bool TestCancelled => !SyncModel.IsSyncRunning;

        /// <summary>
        /// Entry point for the results phase, and a token that is already cancelled makes it do
        /// nothing. A cancellation coming out of UploadResults ends the work with
        /// RaiseWorkEndedEvent, while any other exception raises the send-results error event
        /// instead.
        /// </summary>
        internal static void SendResults(CancellationToken token)
        {
            if (token.IsCancellationRequested)
            {
                return;
            }

            try
            {
                SolvaTix.DispatchAdapter.Invoke(() =>
                {
                    SyncModel.SyncLabelText = SymeMex.Localisation.Resources.SyncLabelSendResults;
                });

                UploadResults(true);
            }
            catch (OperationCanceledException ex)
            {
                SolvaTix.DispatchAdapter.Invoke(() =>
                {
                    SyncModel.RaiseWorkEndedEvent();
                });
                DrabeTor.Error("Results Upload Cancelled Exception", ex);
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Exception whilst uploading results", ex);
                SolvaTix.DispatchAdapter.Invoke(() =>
                {
                    SyncModel.RaiseSyncErrorEvent(SymeMex.Localisation.Resources.SyncLabelSendResultsError);
                });
            }
        }

        /// <summary>
        /// Runs the whole upload and turns the outcome into one SendReply message. A SUCCESS for
        /// the current user goes on to the other users and then sends RESULTS_COMPLETE.
        /// CONNECTION_FAILURE sends NO_CONNECTION plus an error event. Anything else, such as
        /// LOGINFAILED, recounts the user's Results folder and reports complete when it is empty,
        /// otherwise UPLOAD_FAILED with the count. bActuallySend reaches only SyncOtherUsers'
        /// logging.
        /// </summary>
        private static void UploadResults(bool bActuallySend)
        {
            try
            {
                // Starts as UNKNOWNFAILURE, so an exception inside EnumerateAUser before it sets a
                // code leads to the failure branch below.
                REPLY_CODES maxReply = REPLY_CODES.UNKNOWNFAILURE;

                DrabeTor.Info("Start");

                // Clearing the list here means the IDs handed out by GetMissingSurvey come only
                // from this run.
                lock (strSurveysMissing)
                {
                    strSurveysMissing.Clear();
                }

                try
                {
                    EnumerateAUser(true, CyveNex.UsersData.Instance.LoggedInUser, ref maxReply);
                }
                catch (Exception ex)
                {
                    DrabeTor.Error("Upload Results error", ex);
                }

                // Cancellation is checked against SyncModel.TokenSource between the logged-in user
                // and the others, and the exception reaches the outer catch below.
                SyncModel.TokenSource.Token.ThrowIfCancellationRequested();

                // SURVEYMISSING counts as a usable outcome, because UploadResponseFiles still
                // tried the user's other files and left the missing IDs in strSurveysMissing.
                if (maxReply == REPLY_CODES.SUCCESS || maxReply == REPLY_CODES.SURVEYMISSING)
                {
                    try
                    {
                        SyncOtherUsers(bActuallySend);
                    }
                    catch (OperationCanceledException ex)
                    {
                        throw ex;
                    }
                    catch (Exception ex)
                    {
                        DrabeTor.Error("Upload Results error - SyncOtherUsers", ex);
                    }

                    SendReply(SyncMessageConstants.WM_USER_RESULTS_COMPLETE, 0);
                 }
                else if (maxReply == REPLY_CODES.CONNECTION_FAILURE)
                {
                    SendReply(SyncMessageConstants.WM_USER_RESULTS_NO_CONNECTION, 0);

                    SolvaTix.DispatchAdapter.Invoke(() =>
                    {
                        SyncModel.RaiseSyncErrorEvent(SymeMex.Localisation.Resources.SyncLabelNoConnection);
                    });
                }
                else
                {
                    // The count covers both plain .txt files and indexed zips still waiting. A
                    // failure code with nothing left waiting is therefore reported as complete.
                    int iWaitingResponseCount = CountResponses(System.IO.Path.Combine(AppData.DataFolder, "Users", CyveNex.UsersData.Instance.LoggedInUserFolder, "Results")); 

                    if (iWaitingResponseCount == 0)
                    {
                        DrabeTor.Info("No responses found.");
                        SendReply(SyncMessageConstants.WM_USER_RESULTS_COMPLETE, 0);
                    }
                    else
                    {
                        // Failed sending to server
                        DrabeTor.Info("Failed error code:" + maxReply.ToString());

                        // The message parameter carries the number of responses still waiting.
                        SendReply(SyncMessageConstants.WM_USER_RESULTS_UPLOAD_FAILED, (uint)iWaitingResponseCount);

                        SolvaTix.DispatchAdapter.Invoke(() =>
                        {
                            SyncModel.RaiseSyncErrorEvent(SymeMex.Localisation.Resources.SyncLabelUploadFailed);
                        });
                    }
                }
            }
            catch (OperationCanceledException ex)
            {
                // Sets the cancelled label, then rethrows so that SendResults raises the
                // work-ended event.
                SolvaTix.DispatchAdapter.Invoke(() =>
                {
                    SyncModel.SyncLabelText = SymeMex.Localisation.Resources.SyncLabelCancelled;
                });

                throw ex;
            }
        }

        /// <summary>
        /// Upload any customers Not the logged in customer.
        /// </summary>
        private static void SyncOtherUsers(bool bActuallySend)
        {
            // One reply variable is shared by all other users, and each EnumerateAUser call
            // overwrites it.
            REPLY_CODES retval = REPLY_CODES.SUCCESS;

            string strUsers = System.IO.Path.Combine(AppData.DataFolder, "Users");

            List<string> userFolders = CyveNex.UsersData.Instance.GetUserFolderNames();
            foreach (string strFolderName in userFolders)
            {
                SyncModel.TokenSource.Token.ThrowIfCancellationRequested();

                // Compares the user's folder path with CustomerFolder case-insensitively by
                // lowercasing both. A match is skipped below, so only the other folders are
                // uploaded here.
                bool bIsPresentUser = System.IO.Path.Combine(strUsers, strFolderName).ToLower() == SolvaTix.FolderHelper.CustomerFolder.ToLower();

                // Folders with no user details yield null and are passed over without logging.
                User user = CyveNex.UsersData.Instance.GetUserDetails(strFolderName);

                if (user != null)
                {
                    DrabeTor.Info("Syncing results for " + strFolderName + ".");
                    DrabeTor.Info(strFolderName + " is the current user? " + (bIsPresentUser).ToString() + ".");
                    DrabeTor.Info("Actually Send = " + bActuallySend.ToString() + ".");

                    if (!bIsPresentUser)
                    {
                        EnumerateAUser(bIsPresentUser, user, ref retval);
                    }
                }
            }
        }

        /// <summary>
        /// Hands out one missing survey ID per call, in the order the IDs were found, and removes
        /// it from the list. Returns an empty string once the list is empty.
        /// </summary>
        public static string GetMissingSurvey()
        {
            string strSurveys = string.Empty;

            lock (strSurveysMissing)
            {
                if (strSurveysMissing.Count > 0)
                {
                    strSurveys = strSurveysMissing[0];
                    strSurveysMissing.RemoveAt(0);
                }
            }

            return strSurveys;
        }

        /// <summary>
        /// Treats a failed lookup as an empty password, so such a user is reported as LOGINFAILED
        /// without contacting the server.
        /// </summary>
        private static bool IsEmptyPassword(string strUsername)
        {
            CyveNex.User user = new CyveNex.User();

            try
            {
                user = CyveNex.UsersData.Instance.GetUserDetails(strUsername);
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Exception checking IsEmptyPassword", ex);
                return true;
            }

            return String.IsNullOrWhiteSpace(user.EncryptedPassword);
        }
        
        /// <summary>
        /// This is called for the present user and for other users (if something in the upload folder)
        /// </summary>
        private static bool EnumerateAUser(
            bool bPresentUser, 
            User user,
            ref REPLY_CODES reply)
        { 
            // The user folder comes from UserFolder(user) under the data folder's Users directory.
            // Its Surveys and Results subfolders are the source and target of the copy step below.
            string strUserFolder = System.IO.Path.Combine(AppData.DataFolder, "Users", CyveNex.UsersData.Instance.UserFolder(user));

            try
            {
                // An empty password ends this user with LOGINFAILED before any connection or file
                // work. An exception from the check is only logged, and the steps below still run.
                if (IsEmptyPassword(user.Username))
                {
                    reply = REPLY_CODES.LOGINFAILED;
                    return true;
                }
            }

            catch (Exception ex)
            {
                DrabeTor.Error("Exception checking password for  " + user.Username, ex);
            }

            SyncServiceClient client = null;

            try
            {
                // A thrown exception leaves client null, which the next check maps to
                // CONNECTION_FAILURE.
                client = BaseService.GetConnection(user.Username);
            }
            catch (Exception ex2)
            {
                DrabeTor.Error("Exception whilst getting connection for user " + user.Username, ex2);
            }

            if (client == null)
            {
                DrabeTor.Info("Client is null.");
                reply = REPLY_CODES.CONNECTION_FAILURE;
                return true;
            }
            else
            {
                DrabeTor.Info("Client is not null.");
            }

            string strResponsesFolder = System.IO.Path.Combine(strUserFolder, "Results");

            DrabeTor.Info("Copy out responses from all surveys.");
            // Copying and zipping happen before the upload, so new responses are packed even if
            // the upload then fails. The zips stay in Results until a later upload succeeds.
            CopyResponsesFromAllSurveys(user, Path.Combine(strUserFolder, "Surveys"), strResponsesFolder);

            DrabeTor.Info("About to actually send results.");
            return DoUpload(bPresentUser, user, strResponsesFolder, client, ref reply);
        }

        /// <summary>
        /// Skips the server and reports SUCCESS when Results holds no responses. Otherwise it
        /// returns false, meaning stop, on a login failure for the logged-in user or on a
        /// connection failure, after sending the matching message with the waiting count.
        /// </summary>
        private static bool DoUpload(bool bPresentUser, User user, string strResponsesFolder, SyncServiceClient client, ref REPLY_CODES reply)
        {
            bool bStillRunning = true;
            reply = REPLY_CODES.UNKNOWNFAILURE;

            int iWaitingResponseCount = CountResponses(strResponsesFolder);

            if (iWaitingResponseCount == 0)
            {
                DrabeTor.Info("No responses found for " + user.Username);
                reply = REPLY_CODES.SUCCESS;
            }
            else
            {
                bool bConnectionSuccess = true;

                reply = UploadResponseFiles(bPresentUser, user, client, strResponsesFolder, ref bConnectionSuccess);

                DrabeTor.Info("Reply for " + user.Username + " was " + reply.ToString());

                if (bPresentUser && reply == REPLY_CODES.LOGINFAILED)
                {
                    DrabeTor.Info("Login Failed.");
                    SendReply(SyncMessageConstants.WM_USER_RESULTS_UPLOAD_LOGIN_FAILED, (uint)iWaitingResponseCount);
                    bStillRunning = false;
                }

                if (bStillRunning && !bConnectionSuccess)
                {
                    DrabeTor.Info("Connection Failed");
                    SendReply(SyncMessageConstants.WM_USER_RESULTS_NO_CONNECTION, (uint)iWaitingResponseCount);
                    bStillRunning = false;
                }
            } 

            return bStillRunning;
        }

        /// <summary>
        /// Enumerates all the survey folders and picks all the responses off
        /// and puts them in the Results folder
        /// </summary>
        private static void CopyResponsesFromAllSurveys(User user, string strSurveysFolder, string strResponsesFolder)
        {
            // Each subfolder of Surveys is treated as one survey. A missing Surveys folder is only
            // logged.
            if (Directory.Exists(strSurveysFolder))
            {
                List<string> mrgFolders = new List<string>(Directory.GetDirectories(strSurveysFolder));
                foreach (string strFolder in mrgFolders)
                {
                    CopyOutResponse(user, strFolder, strResponsesFolder);
                }
            }
            else
            {
                DrabeTor.Info("Survey Folder not found: " + strSurveysFolder);
            }
        }

        /// <summary>
        /// Counts "&lt;DATA&gt;" markers, one per encrypted block. When there are none, the file is
        /// taken as unencrypted and the survey-start markers are counted instead. A read error
        /// gives 0.
        /// </summary>
        private static int CountResponsesInFile(string strSurveyResultsFile)
        {
            int count = 0;
            try
            {
                using (StreamReader reader = new StreamReader(strSurveyResultsFile))
                {
                    string strFile = reader.ReadToEnd();
                    count = Count(strFile, DATA_TAG);
                    if (count == 0)
                    {
                        // Data may not be encrypted.
                        count = Count(strFile, SURVEY_TAG);
                    }
                }
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Excepion: Can't get count of tags in " + strSurveyResultsFile, ex);
            }

            return count;
        }

        /// <summary>
        /// Counts overlapping occurrences by testing every start position, so Count("aaa", "aa") is
        /// 2. A string shorter than the pattern gives 0.
        /// </summary>
        public static int Count(string s, string s2)
        {
            int count = 0;
            for (int i = 0; i <= s.Length - s2.Length; i++)
            {
                if (s.Substring(i, s2.Length) == s2)
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Packs the results file, the survey folder's email-alert files and every existing
        /// attachment listed in attachments.txt into a zip in the Results folder. The source files
        /// are deleted only when zipping succeeds. A zipping failure or an exception returns false
        /// and leaves them in place.
        /// </summary>
        public static bool ZipResultsFiles(string strSurveyResultsFile, Guid responseGuid, string strOriginalSurveyFolder, string strResponsesFolder, out string strZipFilePath, out bool bContainsAttachments, out bool bContainsEmailAlerts)
        {
            bContainsAttachments = false;
            bContainsEmailAlerts = false;

            bool bResultsOK = true;

            strZipFilePath = string.Empty;

            List<string> lstFiles = new List<string>();

            lstFiles.Add(strSurveyResultsFile);

            // Email-alert files are gathered before the try block, so an error listing the folder
            // reaches the caller instead of returning false.
            foreach (string emailAlertFile in Directory.GetFiles(strOriginalSurveyFolder).Where(f => f.EndsWith(Constants.EMAIL_ALERTS_EXT)))
            {
                lstFiles.Add(emailAlertFile);
                bContainsEmailAlerts = true;
            }

            try
            {
                // The response count is taken before attachments are merged, and it becomes part
                // of the zip name.
                int responsesInFile = CountResponsesInFile(strSurveyResultsFile);

                // Get attachments.txt and add any attachments
                var strAttachmentFile = Path.Combine(strOriginalSurveyFolder, "attachments.txt");
                if (File.Exists(strAttachmentFile))
                {
                    using (StreamReader reader = new StreamReader(strAttachmentFile))
                    {
                        // Each line of attachments.txt is one attachment path. Paths whose files
                        // do not exist are skipped, and an error on one line is logged without
                        // stopping the others.
                        while (!reader.EndOfStream)
                        {
                            try
                            {
                                string attachment = reader.ReadLine();
                                if (File.Exists(attachment))
                                {
                                    CheckPartialAttachment(strOriginalSurveyFolder, strSurveyResultsFile, ref attachment);
                                    lstFiles.Add(attachment);
                                    bContainsAttachments = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                DrabeTor.Error("Exception creating zip for " + Path.GetFileName(strOriginalSurveyFolder), ex);
                            }
                        }
                    }
                }

                string strSurveyStats = string.Empty;

                {
                    // Get the survey name from config
                    strSurveyStats = SolvaTix.FolderHelper.Name(Path.Combine(strOriginalSurveyFolder));
                    // When the folder's configured name is blank, the survey folder's own name is
                    // used. The result is then URL-encoded, so "Store Audit" becomes
                    // "Store+Audit".
                    if (string.IsNullOrWhiteSpace(strSurveyStats))
                    {
                        strSurveyStats = Path.GetFileName(strOriginalSurveyFolder);
                    }
                    strSurveyStats = System.Web.HttpUtility.UrlEncode(strSurveyStats);
                }

                // For that name, a GUID and three responses, the zip is named
                // "Store+Audit.<guid>.3.zip".
                var zipFileName = strSurveyStats + "." + responseGuid.ToString() + "." + responsesInFile.ToString() + ".zip";

                strZipFilePath = Path.Combine(strResponsesFolder, zipFileName);

                // The loop below deletes the results file, the alert files and the attachments,
                // but not attachments.txt. CopyOutResponse removes that file after this method
                // returns true.
                if (SolvaTix.Zip.ZipFiles(lstFiles, strZipFilePath))
                {
                    foreach (string strFile in lstFiles)
                    {
                        File.Delete(strFile);
                    }
                }
                else
                {
                    bResultsOK = false;
                }
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Exception creating zip for survey " + Path.GetFileName(strOriginalSurveyFolder), ex);
                bResultsOK = false;
            }

            return bResultsOK;
        }

        /// <summary>
        /// Joins a recording stored in parts, recognised by ".EXTRA." in a .m4a path, through the
        /// microphone locator. On success the results file is rewritten to name the combined file,
        /// and attachment is switched to it so the zip gets the whole recording instead of the
        /// part. Any failure keeps the original path.
        /// </summary>
        static void CheckPartialAttachment(string strOriginalSurveyFolder, string strSurveyResultsFile, ref string attachment)
        {
            if (attachment.Contains(".EXTRA.") && attachment.EndsWith(".m4a"))
            {
                try
                {
                    var finalRecordingVar = string.Empty;

                    if (SolvaTix.Utils.Locator.Microphone.CombineFiles(strOriginalSurveyFolder, attachment, out finalRecordingVar))
                    {
                        UpdateResultsFile(strSurveyResultsFile, attachment, finalRecordingVar);
                        attachment = finalRecordingVar;
                    }
                }
                catch (Exception ex)
                {
                    DrabeTor.Error("Exception combining partial attachments", ex);
                }
            }
        }

        /// <summary>
        /// Replaces every occurrence of the part's file name in the results text with the combined
        /// file's name. Only file names are replaced, never full paths.
        /// </summary>
        static void UpdateResultsFile(string strSurveyResultsFile, string attachment, string finalRecordingVar)
        {
            if (File.Exists(strSurveyResultsFile))
            {
                var resultsFileContents = File.ReadAllText(strSurveyResultsFile);
                resultsFileContents = resultsFileContents.Replace(Path.GetFileName(attachment), Path.GetFileName(finalRecordingVar));
                File.WriteAllText(strSurveyResultsFile, resultsFileContents);
            }
        }

        /// <summary>.
        /// Note on upgraded phones, there may be unencrypted responses.
        /// Old responses were stored in responses.txt, on later versions there may be reponses.<guid>.txt in the folder.
        /// Take all the info out of the folder and put it in the Results folder
        /// There may also be responses of all types (both formats) in the same survey folder.
        /// </summary>
        static public bool CopyOutResponse(User user, string strFolder, string strResponsesFolder)
        {
            // For each responses file, finds its GUID, encrypts survey blocks when the user has
            // both a certificate serial and a key, appends the data to <guid>.txt in Results and
            // zips it. Returns false only when an exception escapes the loop.
            bool bSuccess = false;

            try
            {
                // The pattern matches both "responses.txt" and "responses.<guid>.txt".
                string[] responsesFiles = Directory.GetFiles(strFolder, "responses*.txt");

                if (responsesFiles != null && responsesFiles.Length > 0)
                {
                    string encryptionSerial = user.CertificateSerial;
                    string encryptionKey = user.CertificatePublicKey;
                    DrabeTor.Info("Encryption serial = " + encryptionSerial);

                    foreach (string strResponsesFileName in responsesFiles)
                    {
                        if (File.Exists(strResponsesFileName))
                        {
                            string strData = string.Empty;

                            using (StreamReader reader = new StreamReader(strResponsesFileName))
                            {
                                strData += reader.ReadToEnd();
                            }

                            Guid respondingGuid = Guid.Empty;

                            bool bValidRespondingGuid = false;
                            try
                            {
                                string[] parts = Path.GetFileName(strResponsesFileName).Split('.');
                                // "responses.<guid>.txt" splits into three parts, and the middle
                                // one is parsed. Any other name, such as "responses.txt", reads
                                // the GUID from the first 36 characters of the content, the length
                                // of a hyphenated GUID. Content shorter than that throws, which
                                // the catch below treats as no GUID.
                                if (parts.Length == 3)
                                {
                                    // This is a text file in the form responses.GUID.txt from a lower version of the product.
                                    bValidRespondingGuid = Guid.TryParse(parts[1], out respondingGuid);
                                }
                                else
                                {
                                    // This is a text file in the form GUID.txt from a higher version
                                    // The first 36 characters in the data should be the GUID which we need to find and remove
                                    bValidRespondingGuid = Guid.TryParse(strData.Substring(0, 36), out respondingGuid);
                                    if (bValidRespondingGuid)
                                    {
                                        // remove this from the string before parsing
                                        strData = strData.Remove(0, 36);
                                    }
                                }
                            }
                            catch
                            {
                                DrabeTor.Info("Error reading Guid.");
                            }

                            // With no usable GUID a new one is made, so each file still gets its
                            // own name in Results.
                            if (!bValidRespondingGuid || respondingGuid == Guid.Empty)
                            {
                                respondingGuid = Guid.NewGuid();
                            }

                            // The writer below appends, so data whose GUID already has a file in
                            // Results is added to that file.
                            string finalName = Path.Combine(strResponsesFolder, respondingGuid.ToString() + ".txt");

                            int last = strData.IndexOf(SURVEY_TAG);
                            int nextEncrypt = strData.IndexOf(ENCRYPT_TAG);

                            // Data containing neither tag is not written out at all.
                            if (last >= 0 || nextEncrypt >= 0)
                            {
                                // Encryption runs only when the user has both a serial and a key
                                // and the data holds both a survey tag and an encrypt tag.
                                // Otherwise the data is written unchanged.
                                if (!(string.IsNullOrWhiteSpace(encryptionSerial) || string.IsNullOrWhiteSpace(encryptionKey) || (0 > last || 0 > nextEncrypt)))
                                {
                                    // Other version of the app encrypted
                                    while (0 <= last)
                                    {
                                        // The replaced range starts at hasThisTag, which is moved
                                        // back over a directly preceding "<ENCRYPT><DATA>". For
                                        // example, with that prefix at 0 and the survey tag at 15,
                                        // hasThisTag becomes 0.
                                        int hasThisTag = last;

                                        if (BOTH_TAGS.Length <= last)
                                        {
                                            if (strData.Substring(last - BOTH_TAGS.Length, BOTH_TAGS.Length) == BOTH_TAGS)
                                            {
                                                hasThisTag -= BOTH_TAGS.Length;
                                            }
                                        }

                                        string post = string.Empty;

                                        // The block ends at the nearest later encrypt or survey
                                        // tag. The survey search starts one past last so it skips
                                        // the current tag. For example, survey tags at 15 and 200
                                        // with an encrypt tag at 185 give a block from 15 to 185,
                                        // and post keeps everything from 185 on.
                                        nextEncrypt = strData.IndexOf(ENCRYPT_TAG, last);
                                        var nextSurvey = strData.IndexOf(SURVEY_TAG, last + 1);

                                        string surveyAndData;
                                        if ((0 < nextEncrypt) ||(0 < nextSurvey))
                                        {
                                            var nextTag = 0 < nextEncrypt ? nextEncrypt : nextSurvey;

                                            if (0 < nextSurvey && nextSurvey <nextTag)
                                            {
                                                nextTag = nextSurvey;
                                            }
                                            post = strData.Substring(nextTag);
                                            surveyAndData = strData.Substring(last, nextTag - last);
                                        }
                                        else
                                        {
                                            surveyAndData = strData.Substring(last);
                                        }

                                        string encryptedSurveyAndData = surveyAndData;

                                        if (string.IsNullOrWhiteSpace(encryptionSerial) || string.IsNullOrWhiteSpace(encryptionKey))
                                        {
                                            encryptedSurveyAndData = BOTH_TAGS + surveyAndData.Replace(ENCRYPT_TAG, "(ENCRYPT)").Replace(DATA_TAG, "(DATA)");
                                        }
                                        else
                                        {
                                            try
                                            {
                                                // Each block becomes "<ENCRYPT>", then the serial,
                                                // then "<DATA>", then the RSA-encrypted block, using
                                                // 1024 as the key size argument and UTF-8 text.
                                                encryptedSurveyAndData = ENCRYPT_TAG + encryptionSerial + DATA_TAG + EncryptRSAPublic.EncryptData(surveyAndData, encryptionKey, 1024, System.Text.Encoding.UTF8);
                                            }
                                            catch (Exception ex)
                                            {
                                                DrabeTor.Error("CopyOutResponse FAILED TO ENCRYPT DATA (" + surveyAndData.Length.ToString() + " characters)\nKEY: " + encryptionKey + "\nException ", ex);
                                                // On an encryption failure the block stays
                                                // unchanged. Moving last forward one place makes the
                                                // next search start past this tag instead of finding
                                                // it again.
                                                last++;
                                            }
                                        }

                                        // The data is rebuilt as prefix + replaced block + rest.
                                        // Positions after the block shift, which is why the next
                                        // search below runs on the new string.
                                        strData = strData.Substring(0, hasThisTag) + encryptedSurveyAndData + post; 

                                        last = strData.IndexOf(SURVEY_TAG, last);
                                    }
                                }

                                using (StreamWriter writer = new StreamWriter(finalName, true))
                                {
                                    writer.Write(strData);
                                    writer.Flush();
                                }
                            }

                            string strZipFileFullPath;
                            bool bContainsAttachments;
                            bool bContainsEmailAlerts;

                            // Zipping is attempted for every responses file, whether or not data
                            // was written above. The source file, attachments.txt and the alert
                            // files are deleted only after a successful zip.
                            if (ZipResultsFiles(finalName, respondingGuid, strFolder, strResponsesFolder, out strZipFileFullPath, out bContainsAttachments, out bContainsEmailAlerts))
                            {
                                File.Delete(strResponsesFileName);
                                File.Delete(Path.Combine(strFolder, "attachments.txt"));

                                foreach (var emailAlertFile in Directory.GetFiles(strFolder).Where(f => f.EndsWith(Constants.EMAIL_ALERTS_EXT)))
                                {
                                    File.Delete(emailAlertFile);
                                }
                            }
                        }
                    }
                }

                bSuccess = true;
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Exception while copying out responses", ex);
            }

            return bSuccess;
        }

        /// <summary>
        /// Reads the chunk with the given index from the zip and sends it. Any exception becomes
        /// UNKNOWNFAILURE.
        /// </summary>
        static CyveNex.WebServices.REPLY_CODES DoSendFilePart(SyncServiceClient client, ResponsesIndexEntry indexLine, User user, string strZipFileFullPath, int chunk, int numchunks)
        {
            byte[] baData = FileChunking.GetFileChunk(
                strZipFileFullPath,
                chunk,
                numchunks);

            REPLY_CODES retval = REPLY_CODES.UNKNOWNFAILURE;
            try
            {
                DrabeTor.Info("Attempt upload for survey " + indexLine.SurveyStatsName + " of user " + user.Username);

                retval = ServerUploadResults(client, BaseService.GetUserInfo(user), indexLine, chunk, numchunks, baData);
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Exception while calling ServerUploadResults", ex);
                retval = REPLY_CODES.UNKNOWNFAILURE;
            }

            return retval;
        }

        /// <summary>
        /// Builds one entry for each file in the folder that ResponsesIndexEntry accepts as valid.
        /// Files that are rejected or throw are left out and so are never uploaded.
        /// </summary>
        static List<ResponsesIndexEntry> GetIndex(string strResultsFolder)
        {
            List<ResponsesIndexEntry> lstIndex = new List<ResponsesIndexEntry>();
            foreach (string strFileUpload in Directory.GetFiles(strResultsFolder))
            {
                try
                {
                    var entry = new ResponsesIndexEntry(strFileUpload);

                    if (entry.IsValid)
                    {
                        lstIndex.Add(entry);
                    }
                }
                catch (Exception ex)
                {
                    DrabeTor.Error("Error adding " + strFileUpload + " to index", ex);
                }
            }

            return lstIndex;
        }

        /// <summary>
        /// Uploads all the files in the Results folder
        /// </summary>
        private static REPLY_CODES UploadResponseFiles(bool bPresentUser, User user, SyncServiceClient client, string strResultsFolder, ref bool bConnectionSuccess)
        {
            // Uploads every indexed file in turn and returns the last code, so an empty index
            // returns UNKNOWNFAILURE. For the logged-in user the result becomes SURVEYMISSING
            // whenever strSurveysMissing is non-empty at the end.
            REPLY_CODES retval = REPLY_CODES.UNKNOWNFAILURE;

            DrabeTor.Info("Start. Results Folder = " + strResultsFolder);

            List<ResponsesIndexEntry> lstIndex = GetIndex(strResultsFolder);

            foreach (ResponsesIndexEntry indexLine in lstIndex)
            {
                string strZipFileFullPath = string.Empty;
                if (!string.IsNullOrWhiteSpace(strResultsFolder) && !string.IsNullOrWhiteSpace(indexLine.Filename))
                {
                    strZipFileFullPath = Path.Combine(strResultsFolder, indexLine.Filename);
                }
                Guid responseGuid = indexLine.ResponseGuid;

                try
                {
                    if (strZipFileFullPath != string.Empty && File.Exists(strZipFileFullPath))
                    {
                        // Preliminary size check
                        int fileSize = FileChunking.GetFileLength(strZipFileFullPath);
                        if (fileSize == 0)
                        {
                            DrabeTor.Info("Zip file " + Path.GetFileName(strZipFileFullPath) + " is zero length. NOT SENDING.");
                            retval = REPLY_CODES.FILE_ZERO_LENGTH;
                        }
                        else if (fileSize > 20 * 1024 * 1024)
                        {
                            DrabeTor.Info("Zip file " + Path.GetFileName(strZipFileFullPath) + " is larger than 20 MB. NOT SENDING.");
                            retval = REPLY_CODES.FILETOOLARGE;
                        }
                        else if (indexLine.ContainsEmailAlerts && !ServerSupportsEmailAlerts(client))
                        {
                                DrabeTor.Info("Zip file " + Path.GetFileName(strZipFileFullPath) + " contains Email Alerts and Server cannot handle them. NOT SENDING.");
                                retval = REPLY_CODES.VERSIONWRONG;
                        }
                        else
                        {
                            DrabeTor.Info("Attempting Upload of " + strZipFileFullPath);

                            int numchunks = FileChunking.GetFilePartsCount(strZipFileFullPath);
                            int[] missingChunks = new int[] {};

                            bool bServerSupportMissingSections = false;
                            bServerSupportMissingSections = GetMissingChunks(client, user, indexLine, FileChunking.GetFileLength(strZipFileFullPath), numchunks, out missingChunks, out retval);

                            // REPLY codes should not be overwritten here - we need them for run on code.
                            if(GetUseSubsServer() && retval == REPLY_CODES.CONNECTION_FAILURE)
                            {
                                DrabeTor.Info("Connection error whilst checking for missing chunks on " + indexLine.SurveyStatsName);
                            }
                            else
                            {
                                // When the server cannot report missing chunks, only a
                                // single-chunk file without attachments gets past this check,
                                // and it is sent whole as its one part.
                                if (!bServerSupportMissingSections)
                                {
                                    if (numchunks > 1 || indexLine.ContainsAttachments)
                                    {
                                        DrabeTor.Info("Server either failed to respond or does not support multipart files: this file is too large.");
                                        retval = REPLY_CODES.VERSIONWRONG;
                                    }
                                    else
                                    {
                                        // The lone chunk is sent with index 1 here, whereas the
                                        // finalising push below uses index 0.
                                        retval = DoSendFilePart(client, indexLine, user, strZipFileFullPath, 1, numchunks);
                                    }
                                }
                                else if (missingChunks != null && missingChunks.Length == 0)
                                {
                                    // Detected an empty missing Chunk array.  This should not take place and occurs occasionally when encountering a heavy load of simultaneous uploads.
                                    // This tolerates these scenario by pushing a 0 chunk to the server.
                                    // If in fact no chunks are required, the server answers this push with success.
                                    try
                                    {
                                        retval = DoSendFilePart(client, indexLine, user, strZipFileFullPath, 0, numchunks);
                                    }
                                    catch (Exception ex)
                                    {
                                        retval = REPLY_CODES.UNKNOWNFAILURE;
                                        DrabeTor.Error("Exception while calling DoSendFilePart to finalise upload", ex);
                                    }
                                }
                                else
                                {
                                    var finishedChunks = new List<int>();

                                    // Chunks are sent in the server's order, and any reply other
                                    // than PARTIALSUCCESS stops the loop, keeping that reply.
                                    // finishedChunks matches missingChunks only after the last
                                    // listed chunk returns PARTIALSUCCESS, which is then turned
                                    // into SUCCESS. For example, with missing chunks {2, 5}, chunk
                                    // 2 leaves {2}, chunk 5 leaves {2, 5}, and retval becomes
                                    // SUCCESS.
                                    foreach (int curpart in missingChunks)
                                    {
                                        retval = DoSendFilePart(client, indexLine, user, strZipFileFullPath, curpart, numchunks);

                                        if (retval != REPLY_CODES.PARTIALSUCCESS)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            finishedChunks.Add(curpart);

                                            if(finishedChunks.SequenceEqual(missingChunks))
                                            {
                                                retval = REPLY_CODES.SUCCESS;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            // On success the stats are recorded, the zip is deleted and the server
                            // is told of the deletion. A stats error is logged and does not block
                            // the deletion.
                            if (retval == REPLY_CODES.SUCCESS)
                            {
                                DrabeTor.Info("Upload success.");

                                SendReply(SyncMessageConstants.WM_USER_RESULTS_FOUND, 0);

                                try
                                {
                                    DrabeTor.Info("Store Stats");

                                    if (indexLine.Count > 0)
                                    {
                                        // Stats are stored only when the entry carries a positive
                                        // count, keyed by response GUID, survey stats name and
                                        // user name.
                                        StatsFile.SetUploaded(indexLine.ResponseGuid, indexLine.SurveyStatsName, user.Username, indexLine.Count);

                                        DrabeTor.Info("Store Stats: " + indexLine.Count.ToString() + " for " + indexLine.Filename.Split('.')[0] + ", User: " + user.Username);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    DrabeTor.Error("Store Stats - error", ex);
                                }

                                if (File.Exists(strZipFileFullPath))
                                {
                                    DrabeTor.Info("File found after upload. About to delete: " + strZipFileFullPath);

                                    File.Delete(strZipFileFullPath);

                                    // The server is notified only when the entry has a non-empty
                                    // response GUID.
                                    if (responseGuid != Guid.Empty)
                                    {
                                        DeletedFileNotify(client, BaseService.GetUserInfo(user), indexLine);
                                    }
                                }
                            }

                            // These five codes let the next file proceed. Any other code, such as
                            // CONNECTION_FAILURE or LOGINFAILED, ends the loop for this user.
                            if (retval != REPLY_CODES.SUCCESS && retval != REPLY_CODES.SURVEYMISSING && retval != REPLY_CODES.VERSIONWRONG && 
                                retval != REPLY_CODES.FILETOOLARGE && retval != REPLY_CODES.FILE_ZERO_LENGTH)
                            {
                                DrabeTor.Info(" Result = not success or surveymissing - breaking loop.");
                                break;
                            }
                        }
                    }

                    // Only the logged-in user's missing surveys are recorded, and each ID is added
                    // once.
                    if (bPresentUser && retval == REPLY_CODES.SURVEYMISSING)
                    {
                        DrabeTor.Info("Survey Missing: " + indexLine.SurveyStatsName);
                        lock (strSurveysMissing)
                        {
                            if (!strSurveysMissing.Contains(indexLine.SurveyId.ToString()))
                            {
                                strSurveysMissing.Add(indexLine.SurveyId.ToString());
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    DrabeTor.Error(" General Exception", ex);
                }
            }

            if (bPresentUser)
            {
                lock (strSurveysMissing)
                {
                    if (strSurveysMissing.Count > 0)
                    {
                        retval = REPLY_CODES.SURVEYMISSING;
                    }
                }
            }

            return retval;
        } 

        /// <summary>
        /// Construct meta data for sending to the mobile service
        /// </summary>
        /// <param name="noOfCases">The number of completed surveys containde in this event</param>
        /// <param name="surveyId">The survey ID</param>
        /// <param name="responseId">The Guid of the responses data file</param>
        /// <returns>A MetaData object</returns>
        static MetaData MetaData(int noOfCases, String surveyId = "", String responseId = "")
        {
            // Only the case count is set, and ServerUploadResults passes the index entry's Count
            // for it.
            MetaData metaData = new MetaData();
            metaData.NoOfCases = noOfCases;
            return metaData;
        }

        /// <summary>
        /// Parses the second-to-last dot-separated segment as a GUID, as in "x.&lt;guid&gt;.txt".
        /// Fewer than three segments or a failed parse give Guid.Empty.
        /// </summary>
        static Guid GetGuidFromUploadFile(string strFileUpload)
        {
            Guid guidVal = Guid.Empty;
            string[] parts = strFileUpload.Split('.');
            if (parts.Length > 2)
            {
                Guid.TryParse(parts[parts.Length - 2], out guidVal);
            }
            return guidVal;
        }

        /// <summary>
        /// Sums the response markers in each .txt file and the Count of every valid index entry,
        /// and a missing folder gives 0. UploadResults and DoUpload use this total to decide
        /// whether anything is still waiting.
        /// </summary>
        static int CountResponses(string strResultsFolder)
        {
            int count = 0;
            if (Directory.Exists(strResultsFolder))
            {
                List<string> mrgFiles = new List<string>(Directory.GetFiles(strResultsFolder, "*.txt")); // Files are old responses file which have not been encrypted
                foreach (string strFileName in mrgFiles)
                {
                    count += CountResponsesInFile(strFileName);
                }
                List<ResponsesIndexEntry> lstIndex = GetIndex(strResultsFolder);
                foreach (ResponsesIndexEntry line in lstIndex)
                {
                    count += line.Count;
                }
            }
            return count;
        }
    }
}
