/*
 * The recent search texts read from the source, as one array.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Source.RecentSearch
{
    public class SourceRecentSearches
    {
        public string[] Searches { get; set; }
    }
}
