/*
 * Wraps the array of pinned entries read from the source.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.PinnedTags
{
    public class SourcePinnedTagsDocument
    {
        public SourcePinnedTag[] PinnedTags { get; set; }
    }
}
