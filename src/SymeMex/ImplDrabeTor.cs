/*
 * Buffers formatted log lines in memory and appends them to SystemLog.txt in the application data
 * folder from one background thread. Callers reach the shared instance through Instance and call
 * WriteLogLine, which formats a line under the lock on the queue, starts the writer thread on
 * first use and signals eventLog. The writer wakes on that signal, takes the same lock, appends
 * every queued line and clears the queue. File size is checked when the folder is first resolved
 * and then every 500 writer passes, rotating the live file into numbered archives. Close queues a
 * footer and lets the writer finish.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Threading;

using Microsoft.Extensions.Logging;

namespace SymeMex
{

	public class ImplDrabeTor : IDisposable
	{
        public static ImplDrabeTor Instance
        {
            get
            {
                // Locked so two threads logging first at once share one logger and writer thread.
                lock (instanceLock)
                {
                    if (_Instance == null)
                        _Instance = new ImplDrabeTor();
                    return _Instance;
                }
            }
        }
        private static readonly object instanceLock = new object();
        private String Folder = string.Empty;
        /// <summary>
        /// Queue of formatted lines and also the lock object shared by WriteLogLine and LogThread,
        /// so adding a line and flushing the queue cannot overlap.
        /// </summary>
        private IList strMessages = new ArrayList();
        /// <summary>
        /// Starts signalled, so the writer's first WaitOne returns at once and flushes whatever is
        /// already queued.
        /// </summary>
        public AutoResetEvent eventLog = new AutoResetEvent(true);
        private String LogFileHeader = String.Empty;
        private String LogFile = String.Empty;

        private bool running = false;
        /// <summary>
        /// Counts writer passes, not lines, since one pass can flush many lines.
        /// </summary>
        private int nTestCount = 0;
        private bool bExit = false;

		protected static ImplDrabeTor _Instance = null;

        /// <summary>
        /// Size in bytes above which SystemLog.txt is rotated; with the count of 20 below, archives
        /// are numbered 01 to 20.
        /// </summary>
        private const int __MAX_LOG_SIZE = 500000;
        private const int _MAX_NO_LOGS = 20;

		/// <summary>
		/// The three banner lines are only queued here, because the writer thread starts inside the
		/// first WriteLogLine call.
		/// </summary>
		public ImplDrabeTor()
		{
            this.BuildFolders();
            this.WriteLogLine("------------------------------------------------------------------------------------------", LogLevel.Information);
            this.WriteLogLine("|           STARTING LOG: " + Folder + " File: " + LogFile, LogLevel.Information);
            this.WriteLogLine("------------------------------------------------------------------------------------------", LogLevel.Information);
		}

        /// <summary>
        /// Resolves the folder and file path once; until AppData.DataFolder gives a path longer
        /// than one character it returns false and each writer pass retries it, so lines stay
        /// queued rather than lost.
        /// </summary>
        private bool BuildFolders()
        {
            if (this.Folder.Length > 1)
                return true;
            this.LogFileHeader = "SystemLog";
            this.Folder = AppData.DataFolder;

            LogFile = Path.Combine(this.Folder, LogFileHeader + ".txt");
            if (this.Folder.Length > 1)
                TestLogSize();
            return (Folder.Length > 1);
        }
        /// <summary>
        /// Returns false only if formatting or queuing throws; an empty memberName or
        /// sourceFilePath is left out of the line.
        /// </summary>
        public bool WriteLogLine(string strMessage, LogLevel logLevel = LogLevel.Information, Exception loggedEx = null, String memberName = "", String sourceFilePath = "", Int32 sourceLineNumber = 0)
        {
            try
            {
                lock (strMessages)
                {
                    // running is read and set under the queue lock, so two first callers cannot
                    // start two writer threads.
                    if (!this.running)
                    {
                        Thread t = new Thread(LogThread) { IsBackground = true };
                        t.Start(null);
                        this.running = true;
                    }
                    // Backslashes become slashes so GetFileNameWithoutExtension can split a
                    // Windows-style path on other platforms.
                    if (AppData.Platform != Platform.DeviceType.WPF)
                        sourceFilePath = sourceFilePath.Replace("\\", "/");
                    StringBuilder sb = new StringBuilder();
                    // Stamp is day/month/year hour:minute:second.millisecond, zero padded.
                    sb.Append(String.Format("{0:00}/{1:00}/{2:0000} {3:00}:{4:00}:{5:00}.{6:000}",
                        DateTime.Now.Day, DateTime.Now.Month, DateTime.Now.Year, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second, DateTime.Now.Millisecond));
                    sb.Append(" [" + logLevel.ToString() + "]");
                    if (sourceFilePath != String.Empty)
                    {
                        sb.Append("  ");
                        // For MainPage.xaml.cs this gives MainPage.xaml, then MainPage, so the
                        // line reads MainPage.Member: text.
                        sb.Append(Path.GetFileNameWithoutExtension(sourceFilePath).Replace(".xaml", ""));
                        sb.Append(".");
                    }
                    if (memberName != String.Empty)
                        sb.Append(memberName);
                    sb.Append(": ");
                    sb.Append(strMessage);
                    if (loggedEx != null)
                    {
                        sb.Append("  Exception: ");
                        sb.Append(loggedEx.ToString());
                    }
                    strMessages.Add(sb.ToString());
                };
                // Set after the lock is released; the writer then takes the lock to flush.
                eventLog.Set();
                return true;
            }
            catch (Exception) { }
            return false;
        }

        private void TestLogSize()
        {
            // check file size and no of files to make sure we do not take up
            // too much space
            try
            {
                if (File.Exists(LogFile))
                {
                    FileInfo fi = new FileInfo(LogFile);
                    if (fi.Length > __MAX_LOG_SIZE)
                    {
                        // Shifts archives up by one from the top: old 20 is deleted and 19 moves
                        // to 20, down to 01 moving to 02, which leaves 01 free.
                        for (int ff = _MAX_NO_LOGS - 1; ff >= 1; ff--)
                        {
                            String archiveS = Path.Combine(Folder, String.Format("{0}{1:00}.txt", LogFileHeader, ff));
                            String archiveT = Path.Combine(Folder, String.Format("{0}{1:00}.txt", LogFileHeader, ff + 1));
                            if (File.Exists(archiveT))
                                File.Delete(archiveT);
                            if (File.Exists(archiveS))
                                File.Move(archiveS, archiveT);
                        }
                        String archive = Path.Combine(Folder, String.Format("{0}{1:00}.txt", LogFileHeader, 1));
                        if (File.Exists(archive))
                            File.Delete(archive);
                        // The live file becomes archive 01; the next append creates a fresh
                        // SystemLog.txt.
                        File.Move(LogFile, archive);
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Loops until bExit, each wake flushing the whole queue in one append.
        /// </summary>
        private void LogThread(Object obj)
        {
            try
            {
                while (!bExit)
                {
                    eventLog.WaitOne();
                    eventLog.Reset();

                    lock (strMessages)
                    {
                        if (BuildFolders())
                        {
                            StringBuilder sb = new StringBuilder();
                            foreach (String s in strMessages)
                            {
                                sb.Append(s + "\r\n");
                            }
                            try
                            {
                                using (StreamWriter sw = new StreamWriter(LogFile, true))
                                {
                                    sw.Write(sb.ToString());
                                }
                                // Cleared only after a successful write, so a failed append keeps
                                // the lines for the next pass.
                                strMessages.Clear();
                            }
                            catch (Exception) { }
                        }
                    }

                    // The rotation check runs outside the queue lock, once per 500 wakes.
                    this.nTestCount++;
                    if (this.nTestCount >= 500)
                    {
                        this.nTestCount = 0;
                        this.TestLogSize();
                    }
                }
            }
            catch (Exception) {}
        }
        public void Close()
        {
            this.WriteLogLine("------------------------------------------------------------------------------------------", LogLevel.Information);
            this.WriteLogLine("|           ENDING LOG", LogLevel.Information);
            this.WriteLogLine("------------------------------------------------------------------------------------------", LogLevel.Information);
            // The pause gives the writer a chance to flush the footer; the final Set wakes it once
            // more, and that pass flushes anything left before the loop sees bExit and ends.
            Thread.Sleep(100);
            this.bExit = true;
            this.eventLog.Set();
        }
        public void Dispose()
        {
            Dispose(true);
        }
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
