/*
 * Stores a work tag and a break tag for the pomodoro document, and converts the source pomodoro
 * record implicitly.
 */
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag
{
    public class LastPomodoroTag
    {
        public TagNoteCombination WorkTag { get; set; }
        public TagNoteCombination BreakTag { get; set; }

        public LastPomodoroTag(TagNoteCombination workTag, TagNoteCombination breakTag)
        {
            WorkTag = workTag;
            BreakTag = breakTag;
        }

        public static implicit operator LastPomodoroTag(SourceLastPomodoroTag source)
        {
            // A null source gives null. Otherwise LastWorkTags and LastWorkNotes become WorkTag,
            // and LastBreakTags and LastBreakNotes become BreakTag.
            return source == null
                ? null
                : new LastPomodoroTag(new TagNoteCombination(source.LastWorkTags, source.LastWorkNotes), new TagNoteCombination(source.LastBreakTags, source.LastBreakNotes));
        }
    }
}
