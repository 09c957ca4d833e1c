namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagSource
{
    /// <summary>
    /// Cached tags for one tag source instance. Timestamp is kept as a string and is not parsed
    /// here.
    /// </summary>
    public class SourceTagSourceInstanceCacheDocument
    {
        #region SourceTagSourceInstanceCacheDocument

        public SourceTagSourceItem[] Tags { get; set; }
        public string Timestamp { get; set; }
        public int TagSourceInstanceId { get; set; }

        #endregion
    }
}
