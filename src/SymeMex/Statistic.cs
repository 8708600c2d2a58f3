/*
 * Keeps usage statistics: each record is a survey completion or an upload count, with its survey,
 * user and time. StatsFile holds every record in one static list. It loads the list from
 * Statistics.xml in the app data folder when the list is empty, and rewrites the whole file after
 * each record it adds. StatSummary holds per-survey, per-user totals, with string forms of the
 * counts for display.
 */
using SolvaTix;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace SymeMex
{
    public class Statistic
    {
        public DateTime Date { get; set; }
        public string SurveyName { get; set; }
        public string User { get; set; }
        public StatType Type { get; set; }
        public int Count { get; set; }

        /// <summary>
        /// The "g" pattern is the current culture's short date and short time.
        /// </summary>
        public string DateString { get { return this.Date.ToString("g"); } }

    }

    public class StatSummary
    {
        public string SurveyName { get; set; }
        public string User { get; set; }
        public int UploadedCount { get; set; }

        /// <summary>
        /// Text form of the count, for display.
        /// </summary>
        public string Uploaded { get { return UploadedCount.ToString(); } }
        public int CompletedCount { get; set; }
        public string Completed { get { return CompletedCount.ToString(); } }

    }



    [XmlRoot("Statistics")]
    [XmlInclude(typeof(Statistic))]
    public static class StatsFile
    {
        /// <summary>
        /// Statistics.xml in the app data folder, fixed when the class is first used.
        /// </summary>
        private static string _path = System.IO.Path.Combine(AppData.DataFolder, "Statistics.xml");

        /// <summary>
        /// In-memory cache shared by all methods. An empty list counts as not loaded, so while it
        /// is empty, each Read tries the file again.
        /// </summary>
        private static List<Statistic> _data = new List<Statistic>();
        public static List<Statistic> Read()
        {
            DrabeTor.Info("Started");
            // Once the cache has entries, the file is not read again. Callers get the cached list
            // itself, so any change they make also changes the cache.
            if (_data == null || _data.Count() == 0)
            {
                DrabeTor.Info("No data");

                // Attempt to read the file
                try
                {
                    if (System.IO.File.Exists(_path))
                    {
                        DrabeTor.Info("Path Exists.");
                        using (FileStream stream = new FileStream(_path, FileMode.Open))
                        {
                            System.Xml.Serialization.XmlSerializer reader = new System.Xml.Serialization.XmlSerializer(typeof(List<Statistic>));
                            using (StreamReader file = new StreamReader(stream))
                            {
                                try
                                {
                                    // A file that fails to deserialize gives an empty list, so the
                                    // next Write replaces the file with only the records added
                                    // after that.
                                    _data = (List<Statistic>)reader.Deserialize(file);
                                }
                                catch (Exception ex)
                                {
                                    DrabeTor.Error("Exception reading Statistics file", ex);
                                    _data = new List<Statistic>();

                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    DrabeTor.Error("General error", e);
                    _data = new List<Statistic>();
                }
            }
            return _data;
        }


        /// <summary>
        /// Stores the fact that the specified survey has been completed
        /// </summary>
        public static bool SetCompleted(Guid responseid, string surveyname, string user)
        {
            bool retVal = false;
            if (_data == null || _data.Count == 0)
            {
                _data = StatsFile.Read();
            }
            try
            {

                // A completion always counts as 1; the timestamp is the local time when the record
                // is added.
                Statistic nextStat = new Statistic { SurveyName = surveyname, User = user, Date = DateTime.Now, Count = 1, Type = StatType.Completed };

                _data.Add(nextStat);
                // true means the record was added to the list; Write catches and logs its own
                // errors, so a failed save still returns true.
                retVal = true;
                StatsFile.Write(_data);
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Exception creating completed statistic for survey " + surveyname + " of user " + user, ex);
            }
            DrabeTor.Info("Returning " + retVal.ToString());
            return retVal;
        }


        /// <summary>
        /// Stores the number of responses uploaded for the specified survey
        /// </summary>
        public static bool SetUploaded(Guid responseid, string surveyname, string user, int count)
        {

            bool retVal = false;
            if (_data == null || _data.Count == 0)
            {
                _data = StatsFile.Read();
            }
            try
            {
                // Stores the caller's count; the value is not checked here.
                Statistic nextStat = new Statistic { SurveyName = surveyname, User = user, Date = DateTime.Now, Count = count, Type = StatType.Uploaded };

                _data.Add(nextStat);
                retVal = true;
                StatsFile.Write(_data);
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Exception creating uploaded statistic for survey " + surveyname + " of user " + user + ", count = " + count.ToString(), ex);
            }
            return retVal;
        }



        /// <summary>
        /// Writes the stats. Static classes are not serialisable, so the list is written instead.
        /// </summary>
        /// <param name="statsfile">The statistics to write.</param>
        public static void Write(List<Statistic> statsfile)
        {
            try
            {
                // FileMode.Create truncates any existing file, and the whole list is written each
                // time, so the file always mirrors the cache.
                using (FileStream stream = File.Open(_path, FileMode.Create))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<Statistic>));
                    xmlSerializer.Serialize(stream, statsfile);

                    stream.Flush();

                }
            }
            catch (Exception ex)
            {
                DrabeTor.Error("Exception writing statsFile to disk", ex);
            }
        }
    }
}
