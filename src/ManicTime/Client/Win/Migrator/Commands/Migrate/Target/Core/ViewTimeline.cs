/*
 * Plain data holder for a target timeline, with identity, schema, display, source and update
 * settings plus a second group of fields for a view over a date range. It has no behavior, and
 * every member is a public auto-property.
 */
using System;
using System.Collections.Generic;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Core
{
    public class ViewTimeline
    {
        #region properties

        public int TimelineId { get; set; }

        /// <summary>
        /// ServerTimelineHelper compares this value with plain string equality to reject a key that
        /// is already mapped.
        /// </summary>
        public string TimelineKey { get; set; }

        public string SchemaName { get; set; }

        public string BaseSchemaName { get; set; }

        public string DisplayName { get; set; }

        public int DisplayOrder { get; set; }

        public string SourceType { get; set; }

        public string SourceAddress { get; set; }

        public int UpdateInterval { get; set; }

        public string Timestamp { get; set; }

        public DateTime UpdatedUtcTime { get; set; }

        /// <summary>
        /// There is no initializer, so this is null until a caller assigns it.
        /// </summary>
        public Dictionary<string, object> Properties { get; set; }

        #endregion

        #region properties of a view over a date range

        public string Description { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public DateTime? CreationTime { get; set; }

        public double HistoryOffsetSeconds { get; set; }

        public string TargetFileName { get; set; }

        public string TargetFolderName { get; set; }

        public int? ParentId { get; set; }

        #endregion
    }
}
