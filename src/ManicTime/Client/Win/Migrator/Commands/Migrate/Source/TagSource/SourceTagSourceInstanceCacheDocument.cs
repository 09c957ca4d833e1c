/*
 * Holds one cached tag list for a tag source instance as deserialized from JSON.
 * ReadTagSourceInstanceCacheDocuments then sets TagSourceInstanceId from the row, replacing the
 * JSON value.
 */
using System.Collections.Generic;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagSource
{
    public class SourceTagSourceInstanceCacheDocument
    {
        #region SourceTagSourceInstanceCacheDocument

        public SourceTagSourceItem[] Tags { get; set; }
        public string Timestamp { get; set; }
        public int TagSourceInstanceId { get; set; }
        public Dictionary<string, int> TagCounts { get; set; }

        #endregion

        #region Values other readers fill

        public string TagSourceName { get; set; }
        public string LayerCacheKey { get; set; }
        public string SerializedObject { get; set; }

        #endregion
    }
}
