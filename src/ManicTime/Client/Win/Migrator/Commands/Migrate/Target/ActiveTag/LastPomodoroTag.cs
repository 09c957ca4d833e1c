namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag
{
    /// <summary>
    /// Holds the pomodoro work and break tags together so both are saved as one document.
    /// </summary>
    public class LastPomodoroTag
    {
        public TagNoteCombination WorkTag { get; set; }
        public TagNoteCombination BreakTag { get; set; }

        public LastPomodoroTag(TagNoteCombination workTag, TagNoteCombination breakTag)
        {
            WorkTag = workTag;
            BreakTag = breakTag;
        }
    }
}
