/*
 * One tag list entry with its notes and count, all three plain settable properties.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.TagSource
{
    public class SourceTagSourceItem
    {
        #region SourceTagSourceItem

        public string[] Tags { get; set; }
        public string Notes { get; set; }
        public int TagCount { get; set; }

        #endregion
    }
}
