/*
 * Stores recent searches in the target document database, registering the document type before
 * saving.
 */
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.DocumentDb;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.RecentSearch
{
    public class RecentSearchesDatabase
    {
        private readonly DocumentDatabase _documentDatabase;

        public RecentSearchesDatabase(DocumentDatabase documentDatabase)
        {
            _documentDatabase = documentDatabase;
            // Configured in the constructor, so the type is registered before SaveAsync can run.
            _documentDatabase.Configure(DocumentConfiguration.Create<RecentSearches>());
        }

        public Task<RecentSearches> SaveAsync(RecentSearches recentSearches, CancellationToken cancellationToken)
        {
            // Creates a new document on each call.
            return _documentDatabase.CreateAsync(recentSearches, cancellationToken);
        }
    }
}
