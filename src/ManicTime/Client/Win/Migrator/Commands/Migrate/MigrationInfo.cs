using JetBrains.Annotations;
using ManicTime.Client.Win.Migrator.Commands.Migrate.Target.Core;
using System.Collections.Generic;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate
{
    /// <summary>
    /// Collects source-to-target mappings found during migration, so later steps can translate old
    /// server and timeline ids into their new counterparts.
    /// </summary>
    public class MigrationInfo
    {
        public Dictionary<int, string> SourceServerIdToTargetServerIdMap { get; } = new Dictionary<int, string>();

        /// <summary>
        /// Null means no primary server was chosen.
        /// </summary>
        [CanBeNull]
        public int? PrimarySourceServerId { get; private set; }

        public Dictionary<int, ViewTimeline> SourceTimelineIdToTargetTimelineMap { get; } = new Dictionary<int, ViewTimeline>();

        /// <summary>
        /// The key each migrated source timeline has in the target.
        /// </summary>
        public Dictionary<int, string> TimelineKeys { get; } = new Dictionary<int, string>();

        /// <summary>
        /// The address of each source server, by its source id.
        /// </summary>
        public Dictionary<int, string> ServerTimelineAddresses { get; } = new Dictionary<int, string>();

        public string SourcePath { get; set; }

        public string SourceDatabaseFileName { get; set; }

        public string TargetPath { get; set; }

        public string TargetDatabaseFileName { get; set; }

        /// <summary>
        /// The serial number of the local planner, which owns the server tags migrated with it.
        /// </summary>
        public string LocalSerialNumber { get; set; }

        [CanBeNull]
        public int? LastViewedTagSourceId { get; set; }

        /// <summary>
        /// The source keeps a timeline and its tag source instance under one id, so a tag source
        /// counts as migrated when its timeline was.
        /// </summary>
        public bool IsTagSourceIdMigrated(int tagSourceId)
        {
            return SourceTimelineIdToTargetTimelineMap.ContainsKey(tagSourceId);
        }

        public void SetPrimaryServer([CanBeNull] int? primarySourceServerId)
        {
            PrimarySourceServerId = primarySourceServerId;
        }
    }
}
