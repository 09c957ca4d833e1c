/*
 * One cached tag combination for the target: its tags and a count, both fixed at construction.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource
{
    public class TagCombinationDto
    {
        public TagCombinationDto(string[] tagCombination, int tagCount)
        {
            TagCombination = tagCombination;
            TagCount = tagCount;
        }

        public string[] TagCombination { get; }

        public int TagCount { get; }
    }
}
