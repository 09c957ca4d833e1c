using System.Collections.Generic;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.TagSource
{
    /// <summary>
    /// The cached tag combinations of one tag source instance, whose id is Id.
    /// </summary>
    public class TagCombinationListDto
    {
        public int Id { get; set; }

        public TagCombinationDto[] TagCombinations { get; set; }

        public Dictionary<string, int> TagCounts { get; set; }
    }
}
