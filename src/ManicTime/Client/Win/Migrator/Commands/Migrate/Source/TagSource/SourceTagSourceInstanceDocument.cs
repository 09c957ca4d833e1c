namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagSource
{
    /// <summary>
    /// Tag source instance record. SerializedSettings stays an unparsed string, so its format is
    /// left to whoever reads it.
    /// </summary>
    public class SourceTagSourceInstanceDocument
    {
        #region SourceTagSourceInstanceDocument

        public string ServiceProviderId { get; set; }
        public string Name { get; set; }
        public string[] StartingTags { get; set; }
        public bool IsApprovedTagSource { get; set; }
        public string SerializedSettings { get; set; }
        public int DocumentId { get; set; }

        #endregion
    }
}
