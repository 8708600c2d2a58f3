using SolvaTix;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;

namespace SymeMex
{
    /// <summary>
    /// Cross-platform diagnostic logging.
    /// </summary>
    /// 
    public static class DrabeTor
    {
        /// <summary>
        /// Debug and Trace write only when this is true, that is when a debugger is attached at
        /// start; Debug also writes when verbose logging is on.
        /// </summary>
        static private bool _isDebugging = Debugger.IsAttached;


        /// <summary>
        /// Log informational messages
        /// </summary>
        /// <param name="strMessage">Message.</param>
        /// <param name="memberName">Member name.</param>
        /// <param name="sourceFilePath">Source file path.</param>
        /// <param name="sourceLineNumber">Source line number.</param>
        static public void Info(
          string strMessage,
          [CallerMemberName] string memberName = "",
          [CallerFilePath] string sourceFilePath = "",
          [CallerLineNumber] int sourceLineNumber = 0)
        {
            // The caller attributes fill in member, file and line at compile time, so callers pass
            // only the message.
            ImplDrabeTor.Instance.WriteLogLine(strMessage, LogLevel.Information, null, memberName, sourceFilePath,
                                               sourceLineNumber);
        }


        /// <summary>
        /// Logs warnings.
        /// </summary>
        /// <param name="strMessage">Message.</param>
        /// <param name="memberName">Member name.</param>
        /// <param name="sourceFilePath">Source file path.</param>
        /// <param name="sourceLineNumber">Source line number.</param>
        public static void Warn(
          string strMessage,
          [CallerMemberName] string memberName = "",
          [CallerFilePath] string sourceFilePath = "",
          [CallerLineNumber] int sourceLineNumber = 0)
        {
            ImplDrabeTor.Instance.WriteLogLine(strMessage, LogLevel.Warning, null, memberName, sourceFilePath,
                                               sourceLineNumber);
        }


        /// <summary>
        /// Logs errors.
        /// </summary>
        /// <param name="strMessage">Message.</param>
        /// <param name="ex">Ex.</param>
        /// <param name="memberName">Member name.</param>
        /// <param name="sourceFilePath">Source file path.</param>
        /// <param name="sourceLineNumber">Source line number.</param>
        static public void Error(
          string strMessage, Exception ex = null,
          [CallerMemberName] string memberName = "",
          [CallerFilePath] string sourceFilePath = "",
          [CallerLineNumber] int sourceLineNumber = 0)
        {
            ImplDrabeTor.Instance.WriteLogLine(strMessage, LogLevel.Error, ex, memberName, sourceFilePath,
                                               sourceLineNumber);
        }

        /// <summary>
        /// Logs critical errors.
        /// </summary>
        /// <param name="strMessage">Message.</param>
        /// <param name="ex">Ex.</param>
        /// <param name="memberName">Member name.</param>
        /// <param name="sourceFilePath">Source file path.</param>
        /// <param name="sourceLineNumber">Source line number.</param>
        static public void Critical(
          string strMessage, Exception ex,
          [CallerMemberName] string memberName = "",
          [CallerFilePath] string sourceFilePath = "",
          [CallerLineNumber] int sourceLineNumber = 0)
        {
            // Unlike Error, an exception argument is required.
            ImplDrabeTor.Instance.WriteLogLine(strMessage, LogLevel.Critical, ex, memberName, sourceFilePath,
                                               sourceLineNumber);
        }


        /// <summary>
        /// Logs debug messages when debugging or verbose logging is on.
        /// </summary>
        /// <param name="strMessage">Message.</param>
        /// <param name="ex">Ex.</param>
        /// <param name="memberName">Member name.</param>
        /// <param name="sourceFilePath">Source file path.</param>
        /// <param name="sourceLineNumber">Source line number.</param>
        static public void Debug(
          string strMessage, Exception ex = null,
          [CallerMemberName] string memberName = "",
          [CallerFilePath] string sourceFilePath = "",
          [CallerLineNumber] int sourceLineNumber = 0)
        {
            if (_isDebugging || Settings.Instance.LogVerbose)
            {
                ImplDrabeTor.Instance.WriteLogLine(strMessage, LogLevel.Debug, ex, memberName, sourceFilePath, sourceLineNumber);
            }
        }


        /// <summary>
        /// Trace for debugging only.
        /// </summary>
        /// <param name="strMessage">Message.</param>
        /// <param name="ex">Ex.</param>
        /// <param name="memberName">Member name.</param>
        /// <param name="sourceFilePath">Source file path.</param>
        /// <param name="sourceLineNumber">Source line number.</param>
        static public void Trace(
          string strMessage, Exception ex,
          [CallerMemberName] string memberName = "",
          [CallerFilePath] string sourceFilePath = "",
          [CallerLineNumber] int sourceLineNumber = 0)
        {
            // Trace ignores the verbose setting and depends only on the debugging flag.
            if (_isDebugging)
            {
                ImplDrabeTor.Instance.WriteLogLine(strMessage, LogLevel.Trace, ex, memberName, sourceFilePath,
                                                   sourceLineNumber);
            }
        }

    }
}
