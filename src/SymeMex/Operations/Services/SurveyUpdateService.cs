/*
 * Keeps the local survey folders in step with the surveys the server offers the logged-in user.
 * StartDownloadSurveys fetches the list and lets EnumerateAllSurveys sort out folders to delete,
 * surveys to download and surveys whose paused flag needs refreshing. It then runs
 * DeleteOldSurveys, DownloadChangedSurveys and CheckForPausedSurveys in that order. Each download
 * comes whole or in resumable sections, is unzipped, renamed through an optional names list and
 * stamped with version, name and paused status. Progress and failures go out through SendReply,
 * SendReplyString and SyncModel events, and the shared TestCancelled check stops work between
 * steps.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using SymeMex.Localisation;
using CyveNex;
using CyveNex.WebServices;
using SolvaTix;
using SymeMex.Droid;

namespace SymeMex.Operations.Services
{
    public class SurveyUpdateService : BaseService
    {
        private const string __NAMES_FILE = "names.txt";

        /// <summary>
        /// Returns UNKNOWNFAILURE with a null list if the sync has stopped. With no stored password
        /// the server is not called and LOGINFAILED comes back. A LOGINFAILED from the server also
        /// blanks the stored password and hash and saves the user again. Any exception sends the
        /// no-connection message and nulls the list, while reply keeps whatever value it had.
        /// </summary>
        public static void ServerDownloadSurveys(SyncServiceClient client, out SurveyInfo[] SurveyFiles, out REPLY_CODES reply)
        {
            reply = REPLY_CODES.UNKNOWNFAILURE;
            SurveyFiles = null;
            try
            {
                #region EndPoint Not Found Try
                if (TestCancelled)
                    return;

				if (string.IsNullOrWhiteSpace(CyveNex.UsersData.Instance.LoggedInUser.EncryptedPassword))
				{
					SendReplyString(SyncMessageConstants.WM_USER_SURVEY_UPDATE_LOGIN_FAILED, null);
					reply = REPLY_CODES.LOGINFAILED;
					return;
				}

				DrabeTor.Info($"DownloadSurveys:GetSurveysAvailable webhost Username: {UsersData.Instance.LoggedInUser.Username} UserId:{UsersData.Instance.LoggedInUser.UserId}");
                int iReply = client.IntGetSurveysAvailable(
                    UsersData.Instance.LoggedInUser.Username,
                    UsersData.Instance.LoggedInUser.EncryptedPassword,
                    DeviceId.Instance.GetDeviceId(),
                    out SurveyFiles);
                reply = (REPLY_CODES)iReply;
                #endregion

                #region Endpoint  Found Try
                if (SurveyFiles != null)
                {
                    DrabeTor.Info("DownloadSurveys:GetSurveysAvailable found:" + SurveyFiles.Length);
                }
                else
                {
                    DrabeTor.Info("DownloadSurveys:ServiceFileDetails null.");
                }

                if (reply == REPLY_CODES.LOGINFAILED)
                {
                    SendReply(SyncMessageConstants.WM_USER_SURVEY_UPDATE_LOGIN_FAILED, 0);
                    //clear password entry
                    CyveNex.UsersData.Instance.LoggedInUser.EncryptedPassword = string.Empty;
                    CyveNex.UsersData.Instance.LoggedInUser.HashedPassword = string.Empty;
                    CyveNex.UsersData.Instance.AddUser(CyveNex.UsersData.Instance.LoggedInUser, true);
                }
                #endregion
            }
            catch (Exception ex)
            {
                //service not found
                DrabeTor.Error("EndPoint Not Found error (GetSurveysAvailable)", ex);
                SurveyFiles = null;
                SendReplyString(SyncMessageConstants.WM_USER_SURVEY_UPDATE_NO_CONNECTION, null);
            }
        }

        /// <summary>
        /// The file is read into memory before the try, so an error opening or reading it reaches
        /// the caller; only failures of the upload call become UNKNOWNFAILURE. The byte count comes
        /// from FileChunking.GetFileLength rather than from the stream.
        /// </summary>
        private REPLY_CODES DoSendFileOld(SyncServiceClient client, string strSurveyName, User user, string uploadGuidString, string strZipFileFullPath)
        {
            byte[] output = new byte[0];
            int length = FileChunking.GetFileLength(strZipFileFullPath);
            using (FileStream fs = File.OpenRead(strZipFileFullPath))
            {
                output = new BinaryReader(fs).ReadBytes(length);
            }

            REPLY_CODES reply = REPLY_CODES.UNKNOWNFAILURE;
            try
            {
                DrabeTor.Info("UploadFile: WebHost Mode.");
                DrabeTor.Info($"UploadFile: attempt webhost mode upload for survey {strSurveyName} of user {user.Username}");
                int iReply;
                client.IntUploadResults(
                    user.Username,
                    user.EncryptedPassword,
                    DeviceId.Instance.GetDeviceId(), //device id                    
                    strSurveyName,
                    3,
                    output,
                    out iReply);
                reply = (REPLY_CODES)iReply;
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Endpoint Not Found error (UploadResults)", ex);
                reply = REPLY_CODES.UNKNOWNFAILURE;
            }

            return reply;
        }

        /// <summary>
        /// Returns true whenever it returns at all. Serial and PublicKey stay empty when there is
        /// no stored password, and exceptions from the service call are not caught here.
        /// </summary>
        private bool GetEncryptionKey(SyncServiceClient client, out string Serial, out string PublicKey)
        {
            Serial = string.Empty;
            PublicKey = string.Empty;

            if (!string.IsNullOrWhiteSpace(CyveNex.UsersData.Instance.LoggedInUser.EncryptedPassword))
                client.IntGetEncryptionKey(CyveNex.UsersData.Instance.LoggedInUser.Username, CyveNex.UsersData.Instance.LoggedInUser.EncryptedPassword, out Serial, out PublicKey);

            return true;
        }

        /// <summary>
        /// Walks the list backwards so that RemoveAt does not shift entries still to be visited. An
        /// entry is struck off when its name starts with "~", when it matches strFolder ignoring
        /// case (and diacritics, in the culture comparison), or when its lowercased path equals
        /// presentSurvey. Any removal counts toward the result, so a call can return true just for
        /// dropping a "~" folder even when strFolder had no entry.
        /// </summary>
        private static bool CheckFoldersInUse(List<string> removeFolders, string strFolder, string presentSurvey)
        {
            bool bFoundMatch = false;
            for (int j = removeFolders.Count - 1; j >= 0; --j)
            {
                var folderName = removeFolders[j].ToLower();
                if ((Path.GetFileName(folderName).StartsWith("~")) ||
                     (folderName == strFolder.ToLower()) ||
                     (presentSurvey == folderName) ||
                     (string.Compare(strFolder, removeFolders[j], CultureInfo.CurrentCulture, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) == 0))
                {
                    removeFolders.RemoveAt(j);
                    bFoundMatch = true;
                }
            }

            return bFoundMatch;
        }

        /// <summary>
        /// Fetches a survey in a single reply; exceptions from the service call propagate to
        /// DownloadFile, which catches them.
        /// </summary>
        private static byte[] ServerGetSurvey(SyncServiceClient client, SurveyInfo survey, out REPLY_CODES reply)
        {
            byte[] output = null;

            int iReply = client.IntGetSurvey(
                UsersData.Instance.LoggedInUser.Username,
                UsersData.Instance.LoggedInUser.EncryptedPassword,
                survey.Id,
                survey.ServerPath,
                survey.FileName,
                survey.WebHostVersion,
                out output);

            reply = (REPLY_CODES)iReply;

            return output;
        }

        /// <summary>
        /// DownloadFile passes its current resume offset as iFileSize; 128000 is the same figure
        /// DownloadFile uses to choose this sectioned path.
        /// </summary>
        private static byte[] ServerGetSections(SyncServiceClient client, SurveyInfo survey, string strVersion, int iFileSize, out REPLY_CODES reply)
        {
            byte[] output = null;

            int iReply = client.IntGetSurveySection(
                UsersData.Instance.LoggedInUser.Username,
                UsersData.Instance.LoggedInUser.EncryptedPassword,
                survey.Id,
                survey.ServerPath,
                survey.FileName,
                survey.WebHostVersion,
                strVersion,
                iFileSize,
                128000,
                out output);

            reply = (REPLY_CODES)iReply;

            return output;
        }

        #region Download Surveys

        /// <summary>
        /// True once SyncModel reports that no sync is running; read between steps, so a stopped
        /// sync ends work at the next check rather than in the middle of a call.
        /// </summary>
        static bool TestCancelled => !SyncModel.IsSyncRunning;
        /// <summary>
        /// The token is read only on entry, and after that stopping relies on TestCancelled.
        /// Escaping exceptions raise a sync error event through DispatchAdapter: the cancelled
        /// label for OperationCanceledException, and the download error label otherwise.
        /// </summary>
        internal static void DownloadSurveys(CancellationToken token)
        {
            if (token.IsCancellationRequested)
                return;

            try
            {
                DispatchAdapter.Invoke(() => SyncModel.SyncLabelText = Resources.SyncLabelDownloadSurveys);
                StartDownloadSurveys();
            }
            catch (OperationCanceledException)
            {
                DispatchAdapter.Invoke(() => SyncModel.RaiseSyncErrorEvent(Resources.SyncLabelCancelled));
                DrabeTor.Info("Survey Update Cancelled.");
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Exception whilst Updating Surveys", ex);
                DispatchAdapter.Invoke(() => SyncModel.RaiseSyncErrorEvent(Resources.SyncLabelDownloadSurveysError));
            }
        }

        private static void StartDownloadSurveys()
        {
            try
            {
                DrabeTor.Info("Started");

                SyncServiceClient client = GetCurrentUserConnection();
                if (client == null)
                {
                    DrabeTor.Warn("client null");
                    SendReplyString(SyncMessageConstants.WM_USER_SURVEY_UPDATE_NO_CONNECTION, null);
                    DispatchAdapter.Invoke(() => SyncModel.RaiseSyncErrorEvent(Resources.SyncLabelNoConnection));
                    return;
                }

                REPLY_CODES reply = REPLY_CODES.UNKNOWNFAILURE;

                ServerDownloadSurveys(client, out SurveyInfo[] SurveyFiles, out reply);

                #region Got Surveys to Download
                // Both a non-null list and SUCCESS are needed. Any other outcome is only logged
                // here, since ServerDownloadSurveys has already sent its own message for a missing
                // password, a login failure or an exception.
                if (SurveyFiles != null && reply == REPLY_CODES.SUCCESS)
                {
                    DrabeTor.Info("Calling EnumerateAllSurveys");
                    EnumerateAllSurveys(SurveyFiles,
                        out List<SurveyInfo> downloadsurveys,
                        out List<string> removeFolders,
                        out List<SurveyInfo> checkpausedsurveys);

                    // On cancel nothing is deleted or downloaded, but the update-complete reply is
                    // still sent below.
                    if (!TestCancelled)
                    {
                        DrabeTor.Info("Calling DeleteOldSurveys");
                        DeleteOldSurveys(removeFolders);

                        DrabeTor.Info("Calling DownloadChangedSurveys");
                        // A failed download returns at once and skips the paused check and the
                        // download-folder cleanup below, so a .partial file in the download folder
                        // survives for the next run to resume.
                        if (!DownloadChangedSurveys(ref client, downloadsurveys))
                        {
                            DrabeTor.Info("Survey Update DownloadChangedSurveys error.");
                            SendReply(SyncMessageConstants.WM_USER_SURVEY_UPDATE_TIMEOUT, null);
                            return;
                        }

                        DrabeTor.Info("Check for Paused on existing surveys");
                        CheckForPausedSurveys(checkpausedsurveys);
                    }

                    SendReply(SyncMessageConstants.WM_USER_SURVEY_UPDATE_COMPLETE, null);
                }
                else
                {
                    DrabeTor.Info("Survey Update error code:" + reply.ToString());
                }
                #endregion

                client = null;

                // Clears the files and subfolders of the download folder but keeps the folder
                // itself; this also discards any .partial file, so a later sectioned download
                // starts from zero.
                RemoveDirectoryStucture(FolderHelper.DownloadFolder, false, false);
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Survey Update Exception", ex);
            }
            finally
            {
                DrabeTor.Info("EXIT");
            }
        }

        /// <summary>
        /// When response files exist for the survey, the folder and its Name.ini file are kept and
        /// everything else is removed.
        /// </summary>
        public static bool RemoveSurveyFolder(string strFolder)
        {
            return RemoveDirectoryStucture(strFolder, true, HasResponses(strFolder));
        }

        /// <summary>
        /// Counts files in the responses folder whose names begin with the survey folder's name.
        /// This is a prefix match, so a folder named "ab" also counts responses belonging to "abc".
        /// </summary>
        public static bool HasResponses(string strSurveyFolderPath)
        {
            var surveyName = Path.GetFileName(strSurveyFolderPath);
            var count = Directory.GetFiles(FolderHelper.ResponsesFolder)
                .Where(f => Path.GetFileName(f).StartsWith(surveyName))
                .Count();

            return count > 0;
        }

        /// <summary>
        /// Works depth first: each subfolder is removed completely, whatever bKeepNameIni says,
        /// before the folder's own files. bKeepNameIni overrides bDeleteRoot and spares files
        /// ending in "Name.ini". Results of the recursive calls are not checked, so a failed
        /// subfolder shows up only if deleting the root then throws. A caught exception leaves the
        /// deletion partly done and returns false.
        /// </summary>
        public static bool RemoveDirectoryStucture(string strFolder, bool bDeleteRoot, bool bKeepNameIni = false)
        {
            try
            {
                DrabeTor.Info("#### RemoveDirectoryStucture: " + strFolder);
                // recursively
                string[] subSubFolders = Directory.GetDirectories(strFolder, "*.*");
                foreach (string subSubSubFolder in subSubFolders)
                {
                    RemoveDirectoryStucture(subSubSubFolder, true, false);
                }
                {
                    string[] files;

                    if (bKeepNameIni)
                    {
                        bDeleteRoot = false;
                        files = Directory.GetFiles(strFolder)
                                        .Where(f => !f.EndsWith("Name.ini"))
                                        .ToArray();
                    }
                    else
                    {
                        files = Directory.GetFiles(strFolder);
                    }

                    for (int h = 0; h < files.Length; h++)
                    {
                        File.Delete(files[h]);
                    }
                    if (bDeleteRoot)
                    {
                        Directory.Delete(strFolder);
                    }
                }

            }
            catch (Exception ex)
            {
                DrabeTor.Error("RemoveDirectoryStucture Failed", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// removeFolders starts as every folder under the survey root, and each Live or Paused
        /// server survey strikes its own folder off; the rest are deleted later. Example: with
        /// folders A, B and ~A, and server entries A (Live) and B (Closed), only B is left. B's
        /// status makes it skip the checks, and the call for A drops both A and ~A. On cancel the
        /// list is emptied, so nothing is deleted.
        /// </summary>
        static void EnumerateAllSurveys(SurveyInfo[] intServiceFileDetails, out List<SurveyInfo> downloadsurveys, out List<string> removeFolders, out List<SurveyInfo> checkpausedsurveys)
        {
            downloadsurveys = new List<SurveyInfo>();
            checkpausedsurveys = new List<SurveyInfo>();

            string strDownloadFolderRoot = FolderHelper.SurveyFolder;

            removeFolders = new List<string>(Directory.GetDirectories(strDownloadFolderRoot));

            foreach (var survey in intServiceFileDetails)
            {
                if(TestCancelled)
                {
                    removeFolders.Clear();
                    break;
                }

                if (survey.Status != ProjectStatus.Live && survey.Status != ProjectStatus.Paused)
                    continue;

                // A survey is queued for download when its folder is missing, has no version,
                // holds no .msf file, or records a version that differs from this string by exact
                // comparison; otherwise it is left as it is.
                string strVersion = survey.Version;

                string strSurveyFolderName = Path.Combine(strDownloadFolderRoot, survey.Id.ToString());
                string strPresentProject = Utils.Locator.Survey.Surveyfoldername.ToLower();

                // Only surveys whose check removed some entry are queued for the paused-flag
                // refresh.
                if (CheckFoldersInUse(removeFolders, strSurveyFolderName, strPresentProject))
                {
                    checkpausedsurveys.Add(survey);
                }

                // Decide what to do with each
                // Does the target folder exist
                if (!Directory.Exists(strSurveyFolderName))
                {
                    downloadsurveys.Add(survey);
                    continue;
                }

                // does it have a version
                if (!FolderHelper.VersionExists(strSurveyFolderName))
                {
                    downloadsurveys.Add(survey);
                    continue;
                }

                if (Directory.GetFiles(strSurveyFolderName, "*.msf").Length == 0)
                {
                    downloadsurveys.Add(survey);
                    continue;
                }

                // does the version match
                string folderVersion = FolderHelper.Version(strSurveyFolderName);
                bool bVersionMatch = false;
                if (strVersion == folderVersion)
                    bVersionMatch = true;

                if (!bVersionMatch)
                {
                    downloadsurveys.Add(survey);
                    continue;
                }
            }
        }

		/// <summary>
		/// Each folder's responses are copied to the responses folder before removal. Removal keeps
		/// the folder and its Name.ini while responses remain, and folders already gone are
		/// skipped.
		/// </summary>
		private static void DeleteOldSurveys(List<string> strRemoveFolders)
		{
            for (int i = 0; i < strRemoveFolders.Count; ++i)
            {
                if (!Directory.Exists(strRemoveFolders[i])) 
                    continue;

                DrabeTor.Info("Copy out Response before deleting: " + strRemoveFolders[i]);
                // The survey folder sits in Users/<user folder>/Surveys: the user folder's name is
                // the key for the user lookup.
                string userFolder = Path.GetFileName(Path.GetDirectoryName(Path.GetDirectoryName(strRemoveFolders[i])));
                ResultsUploadService.CopyOutResponse(UsersData.Instance.GetUserDetails(userFolder), strRemoveFolders[i], FolderHelper.ResponsesFolder);

                DrabeTor.Info("Delete Survey:" + strRemoveFolders[i]); 
                RemoveSurveyFolder(strRemoveFolders[i]);
			}
		}

        /// <summary>
        /// Surveys are processed in list order. A failed download returns false at once and leaves
        /// the rest undone, while cancellation or a null client ends the loop but still returns
        /// true.
        /// </summary>
        private static bool DownloadChangedSurveys(ref SyncServiceClient client, List<SurveyInfo> downloadsurveys)
		{
			var counter = 1;
			var total = downloadsurveys.Count;
            foreach (var survey in downloadsurveys)
            {
                if (TestCancelled)
                    break;

				if (client == null)
					break;

                string guid = survey.Id.ToString();

                string downloadFile = Path.Combine(FolderHelper.DownloadFolder, guid + ".zip");
                DrabeTor.Info("DownloadChangedSurveys:" + downloadFile);
                if (!DownloadFile(ref client, survey, downloadFile))
                {
                    //Cannot download file from server.
                    return false;
                }

                string strDownloadFolderRoot = FolderHelper.SurveyFolder;

                string strSurveyFolderName = Path.Combine(strDownloadFolderRoot, guid);
                //check if present folder is in use, then copy with temp name, delete later
                string strPresentProject = Utils.Locator.Survey.Surveyfoldername;
                // Any earlier "~" folder is cleared first, and CheckFoldersInUse keeps "~" folders
                // off later delete lists.
                if (string.Compare(Path.GetFileName(strPresentProject), guid, CultureInfo.CurrentCulture, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) == 0)
                {
                    strSurveyFolderName = Path.Combine(strDownloadFolderRoot, "~" + guid);
                    if (Directory.Exists(strSurveyFolderName))
                        RemoveSurveyFolder(strSurveyFolderName);
                }

                if (!Directory.Exists(strSurveyFolderName))
                    Directory.CreateDirectory(strSurveyFolderName);

                //remove old survey files, keeping text files
                RemoveOldSurveyFiles(strSurveyFolderName);

                Zip.UnZipFiles(downloadFile, strSurveyFolderName);

                FixSurveyFileNames(strSurveyFolderName);

                FolderHelper.SetVersion(strSurveyFolderName, survey.Version);
                FolderHelper.SetName(strSurveyFolderName, survey.DisplayName);

                FolderHelper.SetPaused(strSurveyFolderName, survey.Status);

                // The counter starts at 1, so the second of five surveys reports "Completed 2/5".
                var updateMessage = $"Survey Updated. Completed {counter}/{total}";
                SendReplyString(SyncMessageConstants.WM_USER_SURVEY_UPDATE_FOUND, updateMessage);
                // The zip is deleted only after unpacking and stamping succeed; an exception above
                // leaves it where it is.
                File.Delete(downloadFile);
				counter++;
            }
            return true;
        }

		/// <summary>
		/// names.txt holds one "old:new" pair per line, and any text after a second colon is
		/// ignored. Each existing file is renamed, or deleted when its new name is names.txt, and
		/// the list itself is deleted last. A line without a colon, or a repeated old name, throws
		/// while the dictionary is built, before any rename. File.Move throws if the new name
		/// already exists. Names that resolve outside the survey folder are skipped with a warning.
		/// </summary>
		static void FixSurveyFileNames(string outputFolder)
		{
			var dictPath = Path.Combine(outputFolder, __NAMES_FILE);
			if (File.Exists(dictPath))
			{
				Dictionary<string, string> names = new Dictionary<string, string>();
				foreach (string line in File.ReadLines(dictPath))
				{
					string[] dictPair = line.Split(':');
					names.Add(dictPair[0], dictPair[1]);
				}

				foreach (KeyValuePair<string, string> entry in names)
				{
					var oldPath = Path.Combine(outputFolder, entry.Key);
					if (!IsInsideFolder(outputFolder, oldPath))
					{
						DrabeTor.Warn("Ignoring survey file name outside survey folder: " + entry.Key);
						continue;
					}
					if (File.Exists(oldPath))
					{
						if (entry.Value.ToLower() == __NAMES_FILE)
						{
							File.Delete(oldPath);
						}
						else
						{
							var newPath = Path.Combine(outputFolder, entry.Value);
							if (!IsInsideFolder(outputFolder, newPath))
							{
								DrabeTor.Warn("Ignoring survey file name outside survey folder: " + entry.Value);
								continue;
							}
							File.Move(oldPath, newPath);
						}
					}
				}
                File.Delete(dictPath);
			}
		}

        /// <summary>
        /// Appending a separator to the root makes the prefix test respect folder boundaries: with
        /// folder C:\s\abc, the path C:\s\abc\x passes but C:\s\abcd\x does not. The test is
        /// ordinal, so a difference in case counts as outside, and the folder itself is rejected.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
        }

        /// <summary>
        /// Deletes the top-level files except those ending in .txt, in any letter case; subfolders
        /// and their contents are untouched.
        /// </summary>
        private static void RemoveOldSurveyFiles(string strFolder)
        {
            string[] strFiles = Directory.GetFiles(strFolder, "*.*");
            for (int i = 0; i < strFiles.Length; i++)
            {
                if (!(strFiles[i].ToLower().EndsWith(".txt")))
                    File.Delete(strFiles[i]);
            }
        }

        /// <summary>
        /// Rewrites the paused flag in each survey's Id-named folder from the server's status,
        /// surveys just downloaded included.
        /// </summary>
        private static void CheckForPausedSurveys(List<SurveyInfo> checkpausedsurveys)
        {
            foreach (SurveyInfo survey in checkpausedsurveys)
            {
                FolderHelper.SetPaused(Path.Combine(FolderHelper.SurveyFolder, survey.Id.ToString()), survey.Status);
            }
        }

        /// <summary>
        /// Surveys over 128000 bytes are fetched in sections into a .partial file, which survives
        /// failures and is resumed from its length. Smaller ones arrive in one reply that is
        /// written straight to the zip path. Returns true only when the zip is fully on disk;
        /// failures and exceptions give false.
        /// </summary>
        static bool DownloadFile(ref SyncServiceClient client, SurveyInfo survey, string strDownloadFile)
        {
            try
            {
                if (survey.FileLength > 128000)
                {
                    // The version is part of the partial file's name, so a new server version
                    // starts a fresh file instead of appending to an older version's bytes.
                    string strTempDownloadfile = strDownloadFile + survey.Version + ".partial";
                    int iResumeOffset = 0;
                    FileInfo fileinfo = new FileInfo(strTempDownloadfile);
                    if ((fileinfo != null) && (fileinfo.Exists))
                    {
                        // The existing length becomes the resume offset: a 200000-byte partial of
                        // a 300000-byte survey asks for data from 200000 onward.
                        iResumeOffset = (int)fileinfo.Length;
                    }

                    FileMode filemode;
                    // An empty partial file left by an earlier run is started again.
                    if (iResumeOffset == 0)
                        filemode = FileMode.Create;
                    else
                        filemode = FileMode.Append;

                    REPLY_CODES reply = REPLY_CODES.UNKNOWNFAILURE;
                    DrabeTor.Info("Download sections:" + strDownloadFile);
                    using (FileStream f = File.Open(strTempDownloadfile, filemode))
                    {
                        BinaryWriter writeFilePart = new BinaryWriter(f);

                        // Cancellation is checked once here, not between sections.
                        if (TestCancelled)
                            return false;

                        // The do-while sends at least one request, even when an existing partial
                        // already reaches FileLength, and it stops once the offset reaches or
                        // passes FileLength.
                        do
                        {
                            byte[] _output = ServerGetSections(client, survey, survey.Version, iResumeOffset, out reply);
                            if (reply != REPLY_CODES.SUCCESS || _output == null)
                            {
                                // A failed chunk ends the loop; the partial file is kept and the
                                // method returns false below.
                                break;
                            }

                            writeFilePart.Write(_output, 0, _output.Length);
                            iResumeOffset += _output.Length;

                            _output = null;
                        }
                        while (iResumeOffset < survey.FileLength);
                    }
                    DrabeTor.Info("Download sections done:" + strDownloadFile);
                    // An earlier zip is removed because File.Move does not overwrite an existing
                    // file.
                    if (iResumeOffset >= survey.FileLength)
                    {
                        //survey file downloaded
                        if (File.Exists(strDownloadFile))
                            File.Delete(strDownloadFile);

                        File.Move(strTempDownloadfile, strDownloadFile);
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // File.Open with CreateNew below throws if the file exists, so any old zip is
                    // removed first.
                    if (File.Exists(strDownloadFile))
                    {
                        DrabeTor.Info("File found:" + strDownloadFile);
                        File.Delete(strDownloadFile);
                    }

                    DrabeTor.Info("About to download:" + strDownloadFile);
                    REPLY_CODES reply = REPLY_CODES.UNKNOWNFAILURE;

                    byte[] _output = ServerGetSurvey(client, survey, out reply);

                    DrabeTor.Info("Download finished:" + strDownloadFile);

                    if (_output == null)
                    {
                        DrabeTor.Warn("Zero bytes downloaded");
                    }
                    else
                    {
                        DrabeTor.Info("Download got:" + _output.Length);
                    }

                    if (reply != REPLY_CODES.SUCCESS)
                    {
                        DrabeTor.Info("Download failed:" + reply.ToString());
                    }

                    // A failed or empty reply writes nothing, and the method returns false.
                    if (reply == REPLY_CODES.SUCCESS && _output != null)
                    {
                        DrabeTor.Info("Download length:" + _output.Length);
                        using (FileStream f = File.Open(strDownloadFile, FileMode.CreateNew))
                        {
                            BinaryWriter writeFile = new BinaryWriter(f);
                            writeFile.Write(_output, 0, _output.Length);
                        }
                    }
                    else
                    {
                        return false;
                    }
                    _output = null;
                }
                return true;
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Exception", ex);
                return false;
            }
        }

        /// <summary>
        /// Copies the stream into a byte array in 16 KiB reads until Read returns 0, so the stream
        /// must end for the call to return.
        /// </summary>
        private static byte[] GetFileFromStream(System.IO.Stream s)
        {
            byte[] buffer = new byte[1024 * 16];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = s.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }

                return ms.ToArray();
            }
        }
		#endregion
    }
}
