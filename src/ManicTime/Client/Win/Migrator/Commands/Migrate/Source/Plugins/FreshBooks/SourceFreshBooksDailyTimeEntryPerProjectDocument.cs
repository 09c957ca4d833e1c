namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks
{
    /// <summary>
    /// One row of the plug-in's data: Document is the JSON of a daily time entry document.
    /// </summary>
    public class SourceFreshBooksDailyTimeEntryPerProjectDocument
    {
        public string ClassId { get; set; }
        public string Document { get; set; }
    }
}
