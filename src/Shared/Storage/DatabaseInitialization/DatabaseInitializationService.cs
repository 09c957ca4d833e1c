/*
 * Runs at startup to create the shared tables: each statement runs in array order inside one
 * transaction, the transaction commits, and the service returns StartupServiceStartResult.Finish.
 * Every statement uses "if not exists", so running it on a database that already has the tables
 * changes nothing.
 */
using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Shared.StartupServices;
using Shared.Storage.Databases;
using Shared.Storage.Sqlite;

namespace Shared.Storage.DatabaseInitialization
{
    /// <summary>
    /// Creates the tables every database has; the tables of each change log are created with it.
    /// </summary>
    public class DatabaseInitializationService : IStartupService
    {
        /// <summary>
        /// The key of Documents is the pair (Collection, Id), so one id can appear in several
        /// collections. SqliteDocumentDatabaseProvider updates and selects by that pair.
        /// </summary>
        private static readonly string[] createTables =
        {
            "create table if not exists Settings (Key TEXT PRIMARY KEY, Value TEXT)",
            "create table if not exists Documents (Collection TEXT, Id TEXT, Key TEXT, Json TEXT, Timestamp TEXT, UpdatedUtcTime TEXT, PRIMARY KEY (Collection, Id))",
            "create table if not exists TimelineDbSequence (Id TEXT PRIMARY KEY, Value INTEGER)",
            "create table if not exists EntityKeys (ChangeLogKey TEXT, EntityName TEXT, Key TEXT, Revision INTEGER, EntityId INTEGER)"
        };

        private readonly ISqliteDatabaseProvider databaseProvider;

        public DatabaseInitializationService(ISqliteDatabaseProvider databaseProvider)
        {
            this.databaseProvider = databaseProvider;
        }

        public async Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
        {
            using (var transaction = await databaseProvider.BeginTransactionAsync(cancellationToken).ConfigureAwait(false))
            {
                // If any statement throws, CommitAsync is skipped, and disposing the transaction
                // rolls back the tables already created in it.
                foreach (var sql in createTables)
                    await transaction.UpdateScalarAsync(sql, new DbQueryParameter[0], cancellationToken).ConfigureAwait(false);

                await transaction.CommitAsync(cancellationToken).ConfigureAwait(false);
            }

            return StartupServiceStartResult.Finish;
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }
    }
}
