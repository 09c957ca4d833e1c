namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Timesheets
{
    /// <summary>
    /// Activity paths, each either "timelineId;name" or a bare timeline id.
    /// </summary>
    public class SourceTimesheetActivities
    {
        public string[] Paths { get; set; }
    }
}
