/*
 * Saves export settings as documents in the collection named after the settings type. The type has
 * no Id property, so each save takes a new sequence id and creates another document instead of
 * replacing one.
 */
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.DocumentDb;

namespace Shared.Storage.QuickBooksSettings
{
    public class QuickBooksSettingsDatabase
    {
        private readonly DocumentDatabase documentDatabase;

        public QuickBooksSettingsDatabase(DocumentDatabase documentDatabase)
        {
            this.documentDatabase = documentDatabase;
            this.documentDatabase.Configure(DocumentConfiguration.Create<QuickBooksExportSettings>());
        }

        public Task<QuickBooksExportSettings> SaveAsync(QuickBooksExportSettings settings, CancellationToken cancellationToken)
        {
            return documentDatabase.CreateAsync(settings, cancellationToken);
        }
    }
}
