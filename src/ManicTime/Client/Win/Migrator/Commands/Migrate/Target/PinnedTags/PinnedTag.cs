/*
 * A pinned entry for the target, holding tags and notes fixed at construction.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.PinnedTags
{
    public class PinnedTag
    {
        public PinnedTag(string[] tags, string notes)
        {
            Tags = tags;
            Notes = notes;
        }

        public string[] Tags { get; }

        public string Notes { get; }
    }
}
