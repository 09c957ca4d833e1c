/*
 * Holds one tag source instance as deserialized from its JSON definition.
 * ReadTagSourceInstanceDocuments then sets DocumentId from the table row. Because Id returns
 * DocumentId, the base document's id is the row id once that reader has run, and 0 before.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagSource
{
    public class SourceTagSourceInstanceDocument : SourceTagSourceDocumentBase
    {
        #region SourceTagSourceInstanceDocument

        public string ServiceProviderId { get; set; }
        public string Name { get; set; }
        public string[] StartingTags { get; set; }
        public bool IsApprovedTagSource { get; set; }
        public string SerializedSettings { get; set; }
        public int DocumentId { get; set; }

        /// <summary>
        /// An instance is its own tag source document, known by its document id.
        /// </summary>
        public override int Id => DocumentId;

        #endregion

        #region Values other readers fill

        public string TagSourceName { get; set; }
        public long? IsTimerInUse { get; set; }
        public long? LastUsedStamp { get; set; }
        public long? IsReadOnly { get; set; }
        public long? PromoteActiveLayerCount { get; set; }
        public string SerializedObject { get; set; }

        #endregion
    }
}
