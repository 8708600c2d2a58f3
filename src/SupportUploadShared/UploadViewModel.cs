/*
 * Drives an Android support-upload screen. The user picks one of three file sets, each labelled
 * with its size in kilobytes, and enters a reference number that can be checked against the
 * support web service. StartUploadTask then runs UploadFiles in the background. UploadFiles logs
 * device details and zips the chosen files into a timestamped archive at a location from
 * SaveToLocation. It then sends the archive in chunks through the SupportUploadClient built in the
 * constructor. Progress and outcome come back through UploadStatus and UploadPercent, whose change
 * notifications also refresh the status message and which of the start, cancel and complete
 * buttons show.
 */
using Android.OS;
using System;
using System.ServiceModel;
using System.Linq;
using System.IO;
using System.Threading;
using SymeMex.Models;
using System.Text;
using SymeMex;
using SolvaTix;
using CyveNex.WebServices;
using System.Collections.Generic;
using Android.App;
using Localisation = SymeMex.Localisation;

namespace SupportUploadShared
{
    public class UploadViewModel: BaseViewModel
    {
        /// <summary>
        /// Service client used for reference checks and chunk uploads; CreateSupportUploadClient
        /// replaces it with a new instance each time it runs.
        /// </summary>
        private SupportUploadClient supportclient;
        private string _refNumber;
        private bool _logsSelected;
        private bool _logsAndResultsSelected;
        private bool _allFilesSelected;
        private bool _logsEnabled;
        private bool _logsAndResultsEnabled;
        private bool _allFilesEnabled;
        /// <summary>
        /// Backing store shared by both Status and UploadStatus; those two properties differ only
        /// in which change notifications they raise.
        /// </summary>
        private SupportUploadShared.UploadStatus _uploadStatus;
        private string _uploadPercent;

        public UploadViewModel()
        {
            this.CreateSupportUploadClient();
        }

        public void CreateSupportUploadClient()
        {
            // Setting Status rather than UploadStatus raises only the status and message
            // notifications, not the button-visibility ones.
            Status = UploadStatus.UploadNotStarted;

            // Binding and endpoint both come from the configured support URL, so a changed URL
            // takes effect only when this method runs again.
            System.ServiceModel.Channels.Binding binding = WebServiceSSLHelper.CreateBinding(false, Settings.Instance.SupportUrl);
            var address = new EndpointAddress(Settings.Instance.SupportUrl);
            supportclient = new SupportUploadClient(binding, address);
        }

        public string VersionText
        {
            get
            {
                if (AppData.Branding.ShowSetURL == false)
                {
                    return "Version: " + AppData.Version;
                }
                return string.Empty;
            }
        }

        public string UploadStatusMessage
        {
            get
            {
                // ZipSaveFailed has no case of its own, so it falls to the default and shows the
                // not-in-progress message.
                switch (Status)
                {
                    case SupportUploadShared.UploadStatus.RefNoOK:
                    case SupportUploadShared.UploadStatus.ZipLocationOK:
                    case SupportUploadShared.UploadStatus.UploadInProgress:
                        return Localisation.Resources.SubmitLogStatusInProgress;

                    case SupportUploadShared.UploadStatus.UploadFailed:
                        return Localisation.Resources.SubmitLogStatusFailed;

                    case SupportUploadShared.UploadStatus.UploadCompleted:
                        return Localisation.Resources.SubmitLogStatusComplete;

                    case SupportUploadShared.UploadStatus.UploadCancelled:
                        return Localisation.Resources.SubmitLogStatusCancelled;

                    case SupportUploadShared.UploadStatus.UploadNotStarted:
                        return Localisation.Resources.SubmitLogStatusNotInProgress;

                    default:
                        return Localisation.Resources.SubmitLogStatusNotInProgress;

                }
            }
        }

        public bool LogsEnabled
        {
            get => _logsEnabled;
            set
            {
                _logsEnabled = value;
                RaisePropertyChanged("LogsEnabled");
            }
        }
        public bool LogsAndResultsEnabled
        {
            get => _logsAndResultsEnabled;
            set
            {
                _logsAndResultsEnabled = value;
                RaisePropertyChanged("LogsAndResultsEnabled");
            }
        }
        public bool AllFilesEnabled
        {
            get => _allFilesEnabled;
            set
            {
                _allFilesEnabled = value;
                RaisePropertyChanged("AllFilesEnabled");
            }
        }

        public string LogFilesLabel
        {
            get
            {
                return GetLogFilesLabel();
            }
        }

        /// <summary>
        /// Integer division truncates, so 1500 bytes of .txt files shows as "1K" and anything under
        /// 1024 bytes shows as "0K". If the size read throws, the label still appears with a size
        /// of 0K.
        /// </summary>
        private String GetLogFilesLabel()
        {
            long fileSize = 0;
            try
            {
                fileSize = GetLogFilesSizeInBytes();

            }
            catch (Exception ex)
            {
                Console.Write("Exception getting Log File Label: {0}", ex);
            }
            return Localisation.Resources.SubmitLogOptionLogs + " (" + (fileSize / 1024).ToString() + "K)";
        }

        public string LogFilesAndResultsLabel
        {
            get
            {
                return GetLogFilesAndResultsLabel();
            }
        }

        /// <summary>
        /// The size starts from the top-level .txt files and adds every directory named "Results"
        /// at any depth under the data folder. Only the Results scan is inside the try, so an error
        /// while reading the .txt sizes reaches the caller.
        /// </summary>
        private String GetLogFilesAndResultsLabel()
        {
            long fileSize = GetLogFilesSizeInBytes();
            //get directories 
            try
            {
                foreach (string directory in Directory.GetDirectories(AppData.DataFolder, "Results", SearchOption.AllDirectories))
                {
                    fileSize += GetDirSize(directory);
                }
            }
            catch (Exception ex)
            {
                Console.Write("Exception getting Log File Label", ex);
            }

            return Localisation.Resources.SubmitLogOptionResults + " (" + (fileSize / 1024).ToString() + "K)";

        }

        public string AllFilesLabel
        {
            get
            {
                return GetAllFilesLabel();
            }
        }

        /// <summary>
        /// Counts the whole data folder recursively, so this label is normally the largest of the
        /// three.
        /// </summary>
        private String GetAllFilesLabel()
        {
            long fileSize = 0;

            try
            {
                fileSize = GetDirSize(AppData.DataFolder);
            }
            catch (Exception ex)
            {
                Console.Write("Exception getting Log File Label", ex);
            }
            return Localisation.Resources.SubmitLogOptionAllFiles + " (" + (fileSize / 1024).ToString() + "K)";
        }

        /// <summary>
        /// Matches only the top level of the data folder, the same set UploadFiles zips for the
        /// log-only choice.
        /// </summary>
        private static long GetLogFilesSizeInBytes()
        {
            var txtFiles = Directory.EnumerateFiles(AppData.DataFolder, "*.txt");
            return txtFiles.Sum(x => new FileInfo(x).Length);
        }

        /// <summary>
        /// Each level catches its own errors. An unreadable subdirectory adds 0 while its parent
        /// still totals the rest. An error at this level, such as a file vanishing before its
        /// length is read, makes this whole level report 0.
        /// </summary>
        public static long GetDirSize(string path)
        {
            try
            {
                return Directory.EnumerateFiles(path)
                           .Sum(x => new FileInfo(x).Length)
                     + Directory.EnumerateDirectories(path)
                           .Sum(x => GetDirSize(x));
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Raises "UploadStatus" and "UploadStatusMessage" so bindings to either name refresh
        /// whichever property is set.
        /// </summary>
        public SupportUploadShared.UploadStatus Status
        {
            get
            {
                return _uploadStatus;
            }
            set
            {
                _uploadStatus = value;
                RaisePropertyChanged("UploadStatus");
                RaisePropertyChanged("UploadStatusMessage");
            }
        }

        /// <summary>
        /// Called just before zipping, so the device build fields, app version name and device ID
        /// end up inside the zipped log files.
        /// </summary>
        private static void WriteSaveDataToLog()
        {
            StringBuilder data = new StringBuilder();
            data.AppendLine("VERSION.RELEASE {" + Build.VERSION.Release + "} ");
            data.AppendLine("VERSION.INCREMENTAL {" + Build.VERSION.Incremental + "} ");
            data.AppendLine("VERSION.SDK {" + Build.VERSION.Sdk + "} ");
            data.AppendLine("BOARD {" + Build.Board + "} ");
            data.AppendLine("BRAND {" + Build.Brand + "} ");
            data.AppendLine("DEVICE {" + Build.Device + "} ");
            data.AppendLine("FINGERPRINT {" + Build.Fingerprint + "} ");
            data.AppendLine("HOST {" + Build.Host + "} ");
            data.AppendLine("ID {" + Build.Id + "} ");
            data.AppendLine("SymeMex Version Number {" + Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0).VersionName + "} ");
            data.AppendLine("SymeMex Device ID {" + SolvaTix.DeviceId.Instance.GetDeviceId() + "} ");
            DrabeTor.Info(data.ToString());
            // The log is written by its own thread; as in ImplDrabeTor.Close, give it time to write
            // these lines before the logs are zipped.
            Thread.Sleep(100);
        }

        /// <summary>
        /// The error code starts as UnknownError and is overwritten by the service. Any exception
        /// from the call, such as a network failure, yields false with ConnectionError.
        /// </summary>
        public Boolean IsRefNoValid(string refNumber, out ServerErrorCode errorcode)
        {
            errorcode = ServerErrorCode.UnknownError;
            Boolean isRefValid = false;
            try
            {
                isRefValid = supportclient.IsRefNoValid(refNumber, out errorcode);
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Exception attempting to valudate Ref no", ex);
                errorcode = ServerErrorCode.ConnectionError;
            }
            return isRefValid;

        }

        /// <summary>
        /// Runs off the UI thread through StartUploadTask. Only allData and logFilesAndResults
        /// steer the zip contents; when both are false, only the top-level .txt files are zipped.
        /// </summary>
        public void UploadFiles(bool logFilesOnly, bool allData, bool logFilesAndResults)
        {
            //convert all text files in logs directory to a zip file
            String dataPath = AppData.DataFolder;

            string filePath = string.Empty;
            Boolean SaveOk = false;
            SolvaTix.DispatchAdapter.Invoke(delegate { UploadPercent = string.Empty; });



            // The save location decides whether zipping happens at all; without it the status
            // stays as it was and SaveOk stays false, so the method reports the compress failure.
            SaveOk = (new SaveToLocation()).GetSaveLocation(out filePath);

            if (SaveOk)
            {
                UploadStatus = UploadStatus.ZipLocationOK;
            }

            // The name carries the time down to ten-thousandths of a second, so repeated uploads
            // write distinct archives. When no path comes back, UploadFilePath keeps whatever
            // value it held before.
            if (!String.IsNullOrWhiteSpace(filePath))
            {
                string zipfilename = "SymeMexData." + DateTime.Now.ToString("yyyyMMddHHmmssffff") + ".zip";
                UploadFilePath = Path.Combine(filePath, zipfilename);
            }

            if ((UploadStatus == UploadStatus.ZipLocationOK) && (UploadFilePath != string.Empty))
            {
                try
                {
                    // Device details are logged first so they are part of the .txt logs about to
                    // be zipped.
                    WriteSaveDataToLog();

                    SolvaTix.DispatchAdapter.Invoke(delegate { UploadPercent = "Zipping files..."; });
                    if (allData)
                    {
                        SaveOk = SolvaTix.Zip.ZipFullFolder(dataPath, UploadFilePath);
                    }
                    else
                    {
                        // The list starts with top-level .txt files; the Results option adds the
                        // files directly inside each Results directory, but not files in deeper
                        // folders under it.
                        List<String> filesToZip = new List<string>(Directory.GetFiles(dataPath, "*.txt", SearchOption.TopDirectoryOnly));
                        if (logFilesAndResults)
                        {
                            foreach (string directory in Directory.GetDirectories(dataPath, "Results", SearchOption.AllDirectories))
                            {
                                filesToZip.AddRange(Directory.GetFiles(directory, "*.*"));
                            }
                        }
                        SaveOk = SolvaTix.Zip.ZipFiles(filesToZip, UploadFilePath);
                    }
                }
                catch (Exception ex)
                {
                    DrabeTor.Error("StartUpload: Exception zipping files", ex);
                    // A zip exception clears SaveOk, which sends the flow into the failed branch
                    // below.
                    UploadStatus = UploadStatus.ZipSaveFailed;
                    SaveOk = false;
                }
            }
            try
            {
                if (!SaveOk)
                {
                    SolvaTix.DispatchAdapter.Invoke(delegate
                    {
                        UploadStatus = UploadStatus.UploadFailed;
                        UploadPercent = "Could not compress the files. Device may be out of space. Try zipping Log Files only.";
                    });
                }
                else
                {
                    SolvaTix.DispatchAdapter.Invoke(delegate { UploadStatus = UploadStatus.UploadInProgress; UploadPercent = "0%"; });
                    int fileLength = SolvaTix.FileChunking.GetFileLength(UploadFilePath);
                    ServerErrorCode errorcode;
                    // A single-part file is sent as part 1 without asking the server. For
                    // multi-part files the server returns the parts it still lacks, so a repeated
                    // upload of the same data can resume.
                    int[] missingParts = new int[] { 1 };
                    int numOfParts = SolvaTix.FileChunking.GetFilePartsCount(UploadFilePath);
                    if (numOfParts > 1)
                    {
                        supportclient.GetMissingParts(RefNumber, fileLength, numOfParts, out missingParts, out errorcode);
                    }

                    // If the server reports no missing parts, the loop is skipped and the upload
                    // is marked complete.
                    for (int i = 0; i < missingParts.Count(); i++)
                    {
                        byte[] bytechunk = SolvaTix.FileChunking.GetFileChunk(UploadFilePath, missingParts[i], numOfParts);
                        errorcode = supportclient.DoUpload(RefNumber, bytechunk, missingParts[i], numOfParts);
                        // The first chunk answered with anything other than Success or
                        // PartialSuccess stops the loop; the remaining parts are not sent.
                        if ((errorcode != ServerErrorCode.PartialSuccess) && (errorcode != ServerErrorCode.Success))  //If PartialSuccess or Sucess keep going
                        {
                            SolvaTix.DispatchAdapter.Invoke(delegate { UploadStatus = UploadStatus.UploadFailed; });
                            break;
                        }
                        // Progress is spread evenly over the parts being sent. With 3 parts, part
                        // 0 steps 0 to 32, part 1 steps 33 to 65 and part 2 steps 66 to 99, each
                        // step pausing 25 ms, and 100% is set after the loop.
                        int startvalue = (int)(((double)i / missingParts.Count()) * 100);
                        int endvalue = (int)(((double)(i + 1) / missingParts.Count()) * 100);
                        for (int percentValue = startvalue; percentValue < endvalue; percentValue++)
                        {
                            System.Threading.Thread.Sleep(25);
                            UploadPercent = percentValue.ToString() + "%";
                        }
                    }
                }
                // Both the compress failure and a rejected chunk end here with an empty
                // percentage. Only success deletes the archive; after a failure it stays until
                // RemoveUploadFile runs.
                if (UploadStatus == UploadStatus.UploadFailed)
                {
                    UploadPercent = string.Empty;
                }
                else
                {
                    UploadPercent = "100%";
                    UploadStatus = UploadStatus.UploadCompleted;
                    File.Delete(UploadFilePath);
                }
            }
            catch (Exception ex)
            {
                DrabeTor.Error("StartUpload: Exception uploading file", ex);
                SolvaTix.DispatchAdapter.Invoke(delegate { UploadStatus = UploadStatus.UploadFailed; UploadPercent = string.Empty; });
            }
        }


        /// <summary>
        /// The UnknownError default is immediately replaced by the overload that checks the current
        /// RefNumber.
        /// </summary>
        public Boolean IsRefNoValid(out ServerErrorCode errorCode)
        {
            errorCode = ServerErrorCode.UnknownError;
            return IsRefNoValid(RefNumber, out errorCode);
        }

        public string RefNumber
        {
            get
            {
                return _refNumber;
            }
            set
            {
                _refNumber = value;
                RaisePropertyChanged("RefNumber");
            }
        }

        /// <summary>
        /// The task is not awaited. UploadFiles catches its own zip and upload errors and reports
        /// them through UploadStatus rather than to this caller.
        /// </summary>
        public void StartUploadTask()
        {
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                UploadFiles(LogsSelected, AllFilesSelected, LogsAndResultsSelected);
            });

        }

        /// <summary>
        /// Setting this also refreshes the three button-visibility properties, which depend on the
        /// status.
        /// </summary>
        public UploadStatus UploadStatus
        {
            get
            {
                return Status;
            }
            set
            {
                Status = value;
                RaisePropertyChanged("UploadStatus");
                RaisePropertyChanged("UploadStatusMessage");
                RaisePropertyChanged("StartButtonVisible");
                RaisePropertyChanged("CancelButtonVisible");
                RaisePropertyChanged("CompleteButtonVisible");
            }
        }

        /// <summary>
        /// Removes an archive left behind by a failed or abandoned upload. Errors, such as the file
        /// being in use, are only logged.
        /// </summary>
        internal void RemoveUploadFile()
        {
            try
            {
                if ((!String.IsNullOrWhiteSpace(UploadFilePath)) && File.Exists(UploadFilePath))
                {
                    File.Delete(UploadFilePath);
                }
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Exception deleting upload files", ex);
            }
        }

        public string UploadFilePath { get; set; }

        public string UploadPercent
        {
            get
            {
                return _uploadPercent;
            }
            set
            {
                _uploadPercent = value;
                RaisePropertyChanged("UploadPercent");
            }
        }

        public Boolean SelectionOK
        {
            get
            {
                // True when at least one of the three file sets is chosen.
                return _allFilesSelected | _logsAndResultsSelected | _logsSelected;
            }
        }




        public Boolean AllFilesSelected
        {
            get
            {
                return _allFilesSelected;
            }
            // Setting one choice to true clears the other two through their fields, not their
            // setters, so no setter re-enters another. Setting false clears nothing else, so all
            // three can end up false.
            set
            {
                _allFilesSelected = value;
                RaisePropertyChanged("AllFilesSelected");
                if (value)
                {
                    _logsSelected = false;
                    _logsAndResultsSelected = false;
                    RaisePropertyChanged("LogsSelected");
                    RaisePropertyChanged("LogsAndResultsSelected");
                }
            }
        }

        public Boolean LogsSelected
        {
            get
            {
                return _logsSelected;
            }
            set
            {
                _logsSelected = value;
                RaisePropertyChanged("LogsSelected");

                if (value)
                {
                    _allFilesSelected = false;
                    _logsAndResultsSelected = false;
                    RaisePropertyChanged("AllFilesSelected");
                    RaisePropertyChanged("LogsAndResultsSelected");
                }
            }
        }

        public Boolean LogsAndResultsSelected
        {
            get
            {
                return _logsAndResultsSelected;
            }
            set
            {
                _logsAndResultsSelected = value;
                RaisePropertyChanged("LogsAndResultsSelected");

                if (value)
                {
                    _allFilesSelected = false;
                    _logsSelected = false;
                    RaisePropertyChanged("AllFilesSelected");
                    RaisePropertyChanged("LogsSelected");
                }
            }
        }

        /// <summary>
        /// The start button shows in every status except in progress, completed and failed, for
        /// example before starting and after a cancel.
        /// </summary>
        public Boolean StartButtonVisible
        {
            get
            {
                return ((UploadStatus != SupportUploadShared.UploadStatus.UploadInProgress) &
                    (UploadStatus != SupportUploadShared.UploadStatus.UploadCompleted) &
                    (UploadStatus != SupportUploadShared.UploadStatus.UploadFailed));
            }
        }

        public Boolean CancelButtonVisible
        {
            get
            {
                return (UploadStatus == SupportUploadShared.UploadStatus.UploadInProgress);
            }
        }

        public Boolean CompleteButtonVisible
        {
            get
            {
                return (UploadStatus == SupportUploadShared.UploadStatus.UploadCompleted);
            }
        }


        /// <summary>
        /// Only view state is reset here; the task started by StartUploadTask is not signalled, and
        /// its later status updates can still change these properties.
        /// </summary>
        public void CancelUpload()
        {
            UploadStatus = SupportUploadShared.UploadStatus.UploadNotStarted;
            RefNumber = string.Empty;
            AllFilesSelected = false;
            LogsSelected = false;
            LogsAndResultsSelected = false;
            UploadPercent = string.Empty;
        }
    }
}
