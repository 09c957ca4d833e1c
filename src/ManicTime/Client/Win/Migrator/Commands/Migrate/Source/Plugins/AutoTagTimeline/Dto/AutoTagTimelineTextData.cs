/*
 * Holds the text data of one automatic tag timeline entry: its path, reason, rule name and id, and
 * flags, each of which may be absent (null).
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.AutoTagTimeline.Dto
{
    public class AutoTagTimelineTextData
    {
        public string Path { get; set; }
        public string Reason { get; set; }
        public string Rule { get; set; }
        public int? RuleId { get; set; }
        public bool? IsAdvisoryRule { get; set; }
        public bool? IsTagged { get; set; }
        public bool? IsRuleApplied { get; set; }
        public bool? IsIgnored { get; set; }
        public bool? IsHandled { get; set; }
    }
}
