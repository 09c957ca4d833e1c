/*
 * Holds the figures for one statistic: an optional date range whose ends may be null, total and
 * sensitive durations as longs, and group, timesheet activity and timesheet tag counts.
 */
using System;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Statistics
{
    /// <summary>
    /// One statistic of a statistics group, which Group names.
    /// </summary>
    public class SourceDbStatistics
    {
        public string Key { get; set; }
        public string Title { get; set; }
        public string Group { get; set; }
        public int Index { get; set; }
        public DateTime? MinDate { get; set; }
        public DateTime? MaxDate { get; set; }
        public long TotalDuration { get; set; }
        public long TotalSensitiveDuration { get; set; }
        public int GroupCount { get; set; }
        public int TimeSheetActivityCount { get; set; }
        public int TimeSheetTagCount { get; set; }
    }
}
