namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Timesheets
{
    /// <summary>
    /// The tags a timesheet shows and how they must match.
    /// </summary>
    public class SourceTimesheetFilter
    {
        public bool IgnoreEmptyDays { get; set; }
        public int TagMatch { get; set; }
        public string[] TagIds { get; set; }
    }
}
