using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag
{
    /// <summary>
    /// Adds only a conversion from the source tag; a separate type lets the stopwatch tag be configured
    /// and stored as its own document.
    /// </summary>
    public class LastStopwatchTag : TagNoteCombination
    {
        public LastStopwatchTag(string[] tags, string notes) : base(tags, notes)
        {
        }

        public static implicit operator LastStopwatchTag(SourceLastStopwatchTag source)
        {
            return source == null ? null : new LastStopwatchTag(source.LastTags, source.LastNotes);
        }
    }
}
