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

        public void SetPrimaryServer([CanBeNull] int? primarySourceServerId)
        {
            PrimarySourceServerId = primarySourceServerId;
        }
    }
}
