/*
 * One pinned entry read from the source: its tags and notes.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.PinnedTags
{
    public class SourcePinnedTag
    {
        public string[] Tags { get; set; }
        public string Notes { get; set; }
    }
}
