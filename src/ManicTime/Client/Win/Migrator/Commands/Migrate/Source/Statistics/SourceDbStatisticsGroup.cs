/*
 * Describes one statistics group: its names and id, recent and display name counts, sensitive
 * duration, file size, and the latest date with a display name, which may be null.
 */
using System;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Statistics
{
    public class SourceDbStatisticsGroup
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public int Index { get; set; }
        public string GroupName { get; set; }
        public string GroupId { get; set; }
        public int RecentCount { get; set; }
        public long SensitiveDuration { get; set; }
        public int DisplayNameCount { get; set; }
        public DateTime? MaxDateWithDisplayName { get; set; }
        public long FileSize { get; set; }
    }
}
