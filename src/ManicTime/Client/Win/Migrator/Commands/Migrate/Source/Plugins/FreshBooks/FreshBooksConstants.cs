namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks
{
    public static class FreshBooksConstants
    {
        public const string PluginName = "FreshBooks";

        /// <summary>
        /// A LIKE pattern: the keys of the daily time entry documents start with this prefix.
        /// </summary>
        public const string FreshBooksDailyTimeEntryPerProjectDocumentKeyPrefix = "DailyTimeEntryPerProject/%";
    }
}
