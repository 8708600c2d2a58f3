/*
 * Exports the statistics view to an HTML file at a location obtained from SaveToLocation. The
 * export splits an HTML template into three parts: up to and including <body>, up to and including
 * <tbody>, and the rest. It then writes a heading, the table rows built from the current
 * statistics list and the remaining template around them. The ShowSummary flag of the Stats
 * view-model selects both the template and the row layout. The file is then passed to the Android
 * media scanner and the user sees a success or error message.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using System.Diagnostics;
using System.ServiceModel;
using System.IO;

using Xamarin.Forms;
using Android.Content;
using Android.Text;
using Android.Text.Method;

using Android.Runtime;

using Plugin.CurrentActivity;

namespace SymeMex
{
    public static class StatsExport
    {
        public static void SaveStats()
        {
            try
            {
                string exportName = string.Empty;
                // get path
                SaveToLocation saveLocation = new SaveToLocation();
                // A false result ends the export without writing a file or showing a message.
                bool res = saveLocation.GetStatsFileLocation(out exportName);
                // save to local
                if (res)
                {
                    string htmlstart = string.Empty;
                    string htmlmid = string.Empty;
                    string htmlend = string.Empty;
                    // When splitting fails nothing is written; the splitter has already shown any
                    // error message itself.
                    if (GetHTMLFileParts(out htmlstart, out htmlmid, out htmlend))
                    {
                        // The false argument overwrites any existing file at exportName instead of
                        // appending.
                        using (StreamWriter writer = new StreamWriter(exportName, false))
                        {
                            writer.Write(htmlstart);
                            writer.Write("<p class=\"style3\">  <strong>Statistics</strong></p>");
                            // The heading lands right after <body>, before the template's own
                            // content, and the rows follow <tbody> in list order, one per line.
                            writer.Write(htmlmid);
                            foreach (string str in GetStatsHTMLStrings())
                            {
                                writer.WriteLine(str);
                            }
                            writer.Write(htmlend);
                            writer.Close();
                        }
                        // make file visible
                        Android.Media.MediaScannerConnection.ScanFile(CrossCurrentActivity.Current.Activity.ApplicationContext, new string[] { exportName }, null, null);
                        // message
                        UI.MessageBox.ShowMessage(Localisation.Resources.StatsFileSaveOK);
                    }
                }
            }
            catch (Exception ex)
            {
                DrabeTor.Error("SaveStats Exception", ex);
                UI.MessageBox.ShowErrorMessage(Localisation.Resources.StatsFileSaveError);
            }
        }

        /// <summary>
        /// Loads the summary or detailed template and cuts it after the first &lt;body&gt; and
        /// after the first &lt;tbody&gt; following it. For
        /// "&lt;html&gt;&lt;body&gt;&lt;table&gt;&lt;tbody&gt;&lt;/tbody&gt;&lt;/table&gt;&lt;/body&gt;&lt;/html&gt;"
        /// this gives "&lt;html&gt;&lt;body&gt;", "&lt;table&gt;&lt;tbody&gt;" and
        /// "&lt;/tbody&gt;&lt;/table&gt;&lt;/body&gt;&lt;/html&gt;". It returns false, after
        /// showing a message, when either tag is missing. It returns false without a message when
        /// any part is empty or whitespace, such as for a template ending right at &lt;tbody&gt;.
        /// </summary>
        private static bool GetHTMLFileParts(out string htmlstart, out string htmlmid, out string htmlend)
        {
            htmlstart = string.Empty;
            htmlmid = string.Empty;
            htmlend = string.Empty;
            bool bRes = false;

            /// get html file
            string htmlstr;
            string fileName;
            if (SolvaTix.Utils.Locator.Stats.ShowSummary)
            {
                htmlstr = SolvaTix.FolderHelper.GetHtmlFile("Statistics", "StatisticsSummary", out fileName);
            }
            else
            {
                htmlstr = SolvaTix.FolderHelper.GetHtmlFile("Statistics", "Statistics", out fileName);
            }
            /// split file
            // htmlstart
            int ind = htmlstr.IndexOf("<body>");
            if (ind < 0)
            {
                DrabeTor.Info("SaveStats Exception <body> not exist.");
                UI.MessageBox.ShowErrorMessage(Localisation.Resources.StatsFileHTMLError);
                return false;
            }
            // Moves the cut past the tag itself so that <body> stays at the end of htmlstart.
            ind += "<body>".Length;
            htmlstart = htmlstr.Substring(0, ind);
            htmlmid = htmlstr.Substring(ind);

            // htmlmid
            ind = htmlmid.IndexOf("<tbody>");
            if (ind < 0)
            {
                DrabeTor.Info("SaveStats Exception <tbody> not exist.");
                UI.MessageBox.ShowErrorMessage(Localisation.Resources.StatsFileHTMLError);
                return false;
            }
            // The index is relative to htmlmid, so only a <tbody> after <body> is found, and the
            // tag stays at the end of htmlmid.
            ind += "<tbody>".Length;
            htmlend = htmlmid.Substring(ind);
            htmlmid = htmlmid.Substring(0, ind);

            // all is ok
            if (!string.IsNullOrWhiteSpace(htmlstart) && !string.IsNullOrWhiteSpace(htmlmid) && !string.IsNullOrWhiteSpace(htmlend))
            {
                bRes = true;
            }

            return bRes;
        }

        /// <summary>
        /// Builds one &lt;tr&gt; string per entry in the current summary or detailed list.
        /// Background colours alternate between #e9e9e9 and #f5f5f5, starting with #e9e9e9, so rows
        /// 1, 3 and 5 share the first colour. On an exception the error is logged and the rows
        /// built so far are still returned.
        /// </summary>
        private static List<string> GetStatsHTMLStrings()
        {
            List<string> lst_html = new List<string>();

            try
            {
                string strTRColor;
                string strRow;

                if (SolvaTix.Utils.Locator.Stats.ShowSummary)
                {
                    /// summary stats
                    bool isOdd = true;
                    foreach (StatSummary ss in SolvaTix.Utils.Locator.Stats.SummaryViewList)
                    {
                        strTRColor = "<tr bgcolor=\"#";
                        if (isOdd)
                        {
                            strTRColor += "e9e9e9";
                        }
                        else
                        {
                            strTRColor += "f5f5f5";
                        }
                        strTRColor += "\">";

                        // Summary rows hold user, survey name, completed count and uploaded count,
                        // with both counts centred.
                        strRow = strTRColor;
                        strRow += "<td>";
                        strRow += ss.User;
                        strRow += "</td><td>";
                        strRow += ss.SurveyName;
                        strRow += "</td><td align=\"center\">";
                        strRow += ss.Completed;
                        strRow += "</td><td align=\"center\">";
                        strRow += ss.Uploaded;
                        strRow += "</td></tr>";

                        lst_html.Add(strRow);

                        isOdd = !isOdd;
                    }
                }
                else
                {
                    /// stats
                    bool isOdd = true;
                    // Closes the type cell, whose <font> tag is opened by strType, and opens the
                    // centred count cell.
                    string strEnd = "</font></td><td align=\"center\">";
                    foreach (Statistic ss in SolvaTix.Utils.Locator.Stats.StatsViewList)
                    {
                        string strType;
                        // Uploaded entries show their type in colour #3d46b6 and every other type
                        // in #000000.
                        if (ss.Type == StatType.Uploaded)
                        {
                            strType = "<font color=\"#3d46b6\">";
                        }
                        else
                        {
                            strType = "<font color=\"#000000\">";
                        }

                        strTRColor = "<tr bgcolor=\"#";
                        if (isOdd)
                        {
                            strTRColor += "e9e9e9";
                        }
                        else
                        {
                            strTRColor += "f5f5f5";
                        }
                        strTRColor += "\">";

                        strRow = strTRColor;
                        strRow += "<td align=\"center\">";
                        // Date and time go in separate cells. The custom formats give
                        // day/month/year and a 24-hour clock, and the "/" becomes the current
                        // culture's date separator.
                        strRow += ss.Date.ToString("dd/MM/yyyy");
                        strRow += "</td><td align=\"center\">";
                        strRow += ss.Date.ToString("HH:mm:ss");
                        strRow += "</td><td align=\"center\">";
                        strRow += ss.User;
                        strRow += "</td><td align=\"center\">";
                        strRow += ss.SurveyName;
                        strRow += "</td><td align=\"center\">";
                        strRow += strType;
                        strRow += ss.Type.ToString();
                        strRow += strEnd;
                        strRow += ss.Count.ToString();
                        strRow += "</td></tr>";

                        lst_html.Add(strRow);

                        isOdd = !isOdd;
                    }
                }
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Statistics GetStatsHTMLStrings Exception", ex);
            }
            return lst_html;
        }
    }
}
