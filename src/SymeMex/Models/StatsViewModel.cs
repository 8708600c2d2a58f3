/*
 * Shows usage statistics read from StatsFile. Load lists the records newest first, leaving out any
 * older than the retention period when deletion is switched on. When ShowSummary is on, Load also
 * totals completed and uploaded counts per user and survey within the DateFrom to DateTo range.
 * Every setter for ShowSummary, the dates and the retention options calls Load, so both lists are
 * rebuilt on each change. The date setters first call CheckDateTimeLimits, which may correct a
 * backing field directly and always raises UpdateDateLimits. Retention changes are written to
 * Settings at once and set DeleteDaysChanged.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using SymeMex.Localisation;
using SymeMex.UI;

namespace SymeMex.Models
{
    public class StatsViewModel : BaseViewModel
    {
        /// <summary>
        /// Assigning replaces the whole list and notifies the view; the list's contents are not
        /// observed.
        /// </summary>
        public List<Statistic> StatsViewList
        {
            get
            {
                return _statsViewList;
            }
            set
            {
                _statsViewList = value;
                RaisePropertyChanged("StatsViewList");
            }
        }
        private List<Statistic> _statsViewList;

        public List<StatSummary> SummaryViewList
        {
            get
            {
                return _summaryViewList;
            }
            set
            {
                _summaryViewList = value;
                RaisePropertyChanged("SummaryViewList");
            }
        }
        private List<StatSummary> _summaryViewList;

        public bool ShowSummary
        {
            get => _showSummary; set
            {
                _showSummary = value;
                RaisePropertyChanged("ShowSummary");
                Load();
            }
        }
        private bool _showSummary;

        /// <summary>
        /// Raised after every date check, whether or not a date was corrected, so the view can
        /// refresh its pickers.
        /// </summary>
        public EventHandler UpdateDateLimits { get; set; }

        public DateTime DateFrom
        {
            get { return _dateFrom; }
            set
            {
                // DateFrom's change notification goes out before any correction, and a correction
                // only writes _dateFrom, so the view learns of it through UpdateDateLimits.
                _dateFrom = value;
                RaisePropertyChanged("DateFrom");
                // Passing true marks DateFrom as the changed date, so DateFrom is the one
                // corrected.
                CheckDateTimeLimits(true);
                Load();
            }
        }
        private DateTime _dateFrom;

        public DateTime DateTo
        {
            get { return _dateTo; }
            set
            {
                _dateTo = value;
                RaisePropertyChanged("DateTo");
                CheckDateTimeLimits();
                Load();
            }
        }
        private DateTime _dateTo;

        /// <summary>
        /// Checks if the DateFrom is smaller then the To date
        /// If the check fails then it corrects the one that changed
        /// and raises an error.
        /// </summary>
        private void CheckDateTimeLimits(bool changedDateFrom = false)
        {
            // The date that was just changed is reset to today, not the other date, or to the other
            // date where today would still leave the range reversed. UpdateDateLimits is raised
            // either way so the view can refresh its pickers.
            if (_dateFrom > _dateTo)
            {
                if (changedDateFrom)
                {
                    MessageBox.ShowErrorMessage(Resources.StatsDateToError);
                    // With To = 10 Jan and today 15 Jan, setting From to 12 Jan yields 10 Jan.
                    // With To = 20 Jan, setting From to 25 Jan yields 15 Jan, today's date.
                    _dateFrom = DateTime.Today > _dateTo ? _dateTo : DateTime.Today;
                }
                else
                {
                    MessageBox.ShowErrorMessage(Resources.StatsDateFromError);
                    // With From = 20 Jan and today 15 Jan, setting To to 18 Jan yields 20 Jan.
                    // With From = 10 Jan, setting To to 5 Jan yields 15 Jan.
                    _dateTo = DateTime.Today < _dateFrom ? _dateFrom : DateTime.Today;
                }
            }
            RaiseEvent(UpdateDateLimits);
        }

        public bool ShowCountColumn
        {
            get { return true; }
        }

        public bool DoDeleteAfter
        {
            get => Settings.Instance.StatsDoDelete;
            set
            {
                // Has only a private setter and is never reset here, so once either retention
                // option changes it stays true for this instance.
                DeleteDaysChanged = true;
                Settings.Instance.StatsDoDelete = value;
                Settings.Instance.Save();
                RaisePropertyChanged("DoDeleteAfter");
                Load();
            }
        }

        public int DeleteAfterDays
        {
            get => Settings.Instance.StatisticsDays;
            set
            {
                DeleteDaysChanged = true;
                Settings.Instance.StatisticsDays = value;
                Settings.Instance.Save();
                RaisePropertyChanged("DeleteAfterDays");
                Load();
            }
        }

        public bool DeleteDaysChanged { get; private set; } = false;

        /// <summary>
        /// Sets the fields directly rather than through the properties, which avoids their date
        /// checks and repeated Load calls; Load runs once at the end.
        /// </summary>
        public StatsViewModel()
        {
            _dateTo = DateTime.Today;
            _dateFrom = DateTime.Today;
            _showSummary = false;
            Load();
        }

        /// <summary>
        /// Loads the statistics and, when shown, their summary
        /// </summary>
        public void Load()
        {
            List<Statistic> statsData = new List<Statistic>();
            // Both lists are emptied first, so an empty file or the early return leaves empty
            // lists rather than stale ones.
            StatsViewList = new List<Statistic>();
            SummaryViewList = new List<StatSummary>();
            try
            {
                statsData = StatsFile.Read();

                if (Settings.Instance.StatsDoDelete && Settings.Instance.StatisticsDays > 0)
                {
                    // With StatisticsDays = 30 and today 31 Mar, the cutoff is 1 Mar 00:00 and
                    // only later records are kept. The filter affects this in-memory list only.
                    var cutoffDate = DateTime.Today.AddDays(-Settings.Instance.StatisticsDays);
                    statsData = statsData.Where(s => s.Date > cutoffDate).ToList();
                }

                if (statsData != null && statsData.Count > 0)
                {
                    StatsViewList = statsData.OrderByDescending(e => e.Date).ToList();

                    if (ShowSummary)
                    {
                        DateTime? dateFrom = _dateFrom;
                        // Extends To to 23:59:59 so the whole final day counts; with From = To = 5
                        // May, the range runs from 5 May 00:00 to 23:59:59.
                        DateTime? dateTo = _dateTo.AddHours(23).AddMinutes(59).AddSeconds(59);

                        if (dateFrom == null || dateTo == null)
                        {
                            SummaryViewList = null;
                            return;
                        }

                        List<Statistic> lstData = new List<Statistic>();
                        foreach (Statistic item in statsData)
                        {
                            if (item.Date >= dateFrom && item.Date <= dateTo)
                            {
                                lstData.Add(item);
                            }
                        }

                        Dictionary<(string, string), StatSummary> dctSummaryData = new Dictionary<(string, string), StatSummary>();
                        foreach (Statistic item in lstData)
                        {
                            // The key is the pair of user name and survey name, so each pair gets
                            // its own row.
                            if (!dctSummaryData.ContainsKey((item.User, item.SurveyName)))
                            {
                                dctSummaryData.Add((item.User, item.SurveyName), new StatSummary()
                                {
                                    User = item.User,
                                    SurveyName = item.SurveyName,
                                    CompletedCount = 0,
                                    UploadedCount = 0
                                });
                            }

                            // Each record adds its Count to the column matching its Type; a record
                            // of any other type still creates a row but adds zero to both.
                            dctSummaryData[(item.User, item.SurveyName)].CompletedCount += item.Type == StatType.Completed ? item.Count : 0;
                            dctSummaryData[(item.User, item.SurveyName)].UploadedCount += item.Type == StatType.Uploaded ? item.Count : 0;
                        }

                        // Rows are taken from the dictionary without sorting.
                        SummaryViewList = dctSummaryData.Select(kvp => kvp.Value).ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure during reading or summarising is logged, and both lists are reset to
                // empty.
                DrabeTor.Error("Exception loading Stats", ex);
                StatsViewList = new List<Statistic>();
                SummaryViewList = new List<StatSummary>();
            }
        }
    }
}
