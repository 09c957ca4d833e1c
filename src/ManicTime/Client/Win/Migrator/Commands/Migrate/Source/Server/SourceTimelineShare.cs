/*
 * One timeline share row of the source, tied to a server by ServerGuid; its stamps are raw
 * numbers, and the HasTagSourceInstance and IsLocal flags are nullable longs rather than bools.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Server
{
    public class SourceTimelineShare
    {
        public int? TimelineShareId { get; set; }
        public string ServerGuid { get; set; }
        public string TimelineName { get; set; }
        public string Guid { get; set; }
        public long? CreatedStamp { get; set; }
        public long? SyncedStamp { get; set; }
        public long? LastSyncTriggeredStamp { get; set; }
        public string ShareNamePattern { get; set; }
        public string ShareName { get; set; }
        public string Repository { get; set; }
        public long? HasTagSourceInstance { get; set; }
        public long? IsLocal { get; set; }
    }
}
