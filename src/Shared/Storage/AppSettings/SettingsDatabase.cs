/*
 * Saves a DynamicSettings set into the SQLite Settings table within one transaction. Each key and
 * value pair becomes one insert-or-replace row, with the value serialized by Json.NET, and the
 * commit runs only after every row has been written.
 */
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Oblatix.ManicTime.Shared;
using Shared.Storage.Databases;
using Shared.Storage.Sqlite;

namespace Shared.Storage.AppSettings
{
    /// <summary>
    /// Writes settings to the Settings table, each value as JSON.
    /// </summary>
    public class SettingsDatabase
    {
        private readonly ISqliteDatabaseProvider databaseProvider;

        public SettingsDatabase(ISqliteDatabaseProvider databaseProvider)
        {
            this.databaseProvider = databaseProvider;
        }

        /// <summary>
        /// Adds every setting, replacing a stored value with the same key.
        /// </summary>
        public async Task SaveAsync(DynamicSettings settings, CancellationToken cancellationToken)
        {
            // The transaction is disposed at the end of the block. If a row throws or the token is
            // cancelled, CommitAsync is never reached.
            using (var transaction = await databaseProvider.BeginTransactionAsync(cancellationToken).ConfigureAwait(false))
            {
                foreach (var setting in settings)
                {
                    // SQLite's insert or replace swaps out a row whose Key clashes with a unique
                    // constraint. The value is stored as JSON text, so a null value becomes null
                    // and the string a becomes "a" with its quotes.
                    await transaction.UpdateScalarAsync(
                            "insert or replace into Settings (Key, Value) values (@key, @value)",
                            new[]
                            {
                                DbQueryParameter.Create("key", setting.Key),
                                DbQueryParameter.Create("value", JsonConvert.SerializeObject(setting.Value))
                            },
                            cancellationToken)
                        .ConfigureAwait(false);
                }

                await transaction.CommitAsync(cancellationToken).ConfigureAwait(false);
            }
        }
    }
}
