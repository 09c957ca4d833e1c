/*
 * The recent search texts written to the target, set once at construction.
 */
namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.RecentSearch
{
    public class RecentSearches
    {
        public RecentSearches(string[] searches)
        {
            Searches = searches;
        }

        public string[] Searches { get; }
    }
}
