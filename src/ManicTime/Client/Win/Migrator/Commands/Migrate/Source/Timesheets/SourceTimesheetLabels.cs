/*
 * Timesheet label options: summary and format templates, a numeric summary style, and whether the
 * default format applies.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Timesheets
{
    public class SourceTimesheetLabels
    {
        public string ActivitySummaryTemplate { get; set; }
        public string FormatTemplate { get; set; }
        public int ActivitySummaryStyle { get; set; }
        public bool UseDefaultFormatTemplate { get; set; }
    }
}
