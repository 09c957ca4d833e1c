/*
 * Holds one timesheet as settable values. The first set is the saved view parts for date range,
 * totals, columns, timeline selection, rounding and filter. Then come values the timesheet
 * conversion reads, and finally values other readers fill. Nothing is computed or checked. Nested
 * view objects are held by reference and start null, DateTime values start at DateTime.MinValue,
 * and booleans start false.
 */
using System;
using Oblatix.ManicTime.Shared.TimeSheet;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Timesheets
{
    public class SourceTimeSheet
    {
        #region SourceTimeSheet

        private SourceDateRangeViewSave _dateRangeViewSave;
        /// <summary>
        /// TotalType comes from the shared timesheet library; left unset, it holds that enum's zero
        /// value.
        /// </summary>
        private TotalType _totalByViewSave;
        private SourceColumnsViewSave _columnsViewSave;
        private SourceTimelineSelectViewSave _timelineSelectViewSave;
        private SourceRoundViewSave _roundViewSave;
        private SourceTimesheetFilter _filter;
        private bool _useTimeFormat;
        private string _name;
        private string _nameTranslationKey;

        public SourceDateRangeViewSave DateRangeViewSave
        {
            get => _dateRangeViewSave;
            set => _dateRangeViewSave = value;
        }

        public TotalType TotalByViewSave
        {
            get => _totalByViewSave;
            set => _totalByViewSave = value;
        }

        public SourceColumnsViewSave ColumnsViewSave
        {
            get => _columnsViewSave;
            set => _columnsViewSave = value;
        }

        public SourceTimelineSelectViewSave TimelineSelectViewSave
        {
            get => _timelineSelectViewSave;
            set => _timelineSelectViewSave = value;
        }

        public SourceRoundViewSave RoundViewSave
        {
            get => _roundViewSave;
            set => _roundViewSave = value;
        }

        public SourceTimesheetFilter Filter
        {
            get => _filter;
            set => _filter = value;
        }

        public bool UseTimeFormat
        {
            get => _useTimeFormat;
            set => _useTimeFormat = value;
        }

        public string Name
        {
            get => _name;
            set => _name = value;
        }

        public string NameTranslationKey
        {
            get => _nameTranslationKey;
            set => _nameTranslationKey = value;
        }

        #endregion

        #region Values the timesheet conversion reads

        public SourceDateRangeViewSave StateDateRangeViewSave { get; set; }
        /// <summary>
        /// Kept apart from the DateRangeType inside DateRangeViewSave and StateDateRangeViewSave;
        /// setting one does not change the others.
        /// </summary>
        public SourceDateRangeType DateRangeType { get; set; }
        public SourceTimesheetActivities ExcludedActivities { get; set; }
        public SourceTimesheetLabels Labels { get; set; }
        /// <summary>
        /// TimeSummaryOptions, TimeSummaryType and Availability are plain integers that this class
        /// does not map to any type.
        /// </summary>
        public int TimeSummaryOptions { get; set; }
        public bool AffectsTimeTrackingCoverage { get; set; }
        public int TimeSummaryType { get; set; }
        public int Availability { get; set; }

        #endregion

        #region Values other readers fill

        public string TimesheetKey { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime ValidTo { get; set; }
        public bool IsActive { get; set; }
        public bool IsGrayed { get; set; }

        #endregion
    }
}
