/*
 * Maps StoredDocument to and from rows of the Documents table with parameterized SQL, run in a
 * transaction the caller passes in. Writes bind all six fields by name. Reads select the same six
 * columns in a fixed order, which ToStoredDocument reads by index. The update time is written as
 * round-trip ISO 8601 text and parsed back as a DateTime.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.Databases;
using Shared.Storage.DocumentDb;

namespace Shared.Storage.Sqlite.DocumentDb
{
    /// <summary>
    /// Reads and writes rows of the Documents table.
    /// </summary>
    public class SqliteDocumentDatabaseProvider
    {
        /// <summary>
        /// The column order here is the index order ToStoredDocument reads, so the two must change
        /// together.
        /// </summary>
        private const string selectColumns = "select Collection, Id, Key, Json, Timestamp, UpdatedUtcTime from Documents";

        private readonly ISqliteDatabaseProvider databaseProvider;

        public SqliteDocumentDatabaseProvider(ISqliteDatabaseProvider databaseProvider)
        {
            this.databaseProvider = databaseProvider;
        }

        public Task<IDatabaseTransaction> BeginTransactionAsync(CancellationToken cancellationToken)
        {
            return databaseProvider.BeginTransactionAsync(cancellationToken);
        }

        public Task InsertAsync(IDatabaseTransaction transaction, StoredDocument document, CancellationToken cancellationToken)
        {
            // A second insert with the same collection and id fails on the table's primary key.
            return transaction.UpdateScalarAsync(
                "insert into Documents (Collection, Id, Key, Json, Timestamp, UpdatedUtcTime) values (@collection, @id, @key, @json, @timestamp, @updatedUtcTime)",
                ToParameters(document),
                cancellationToken);
        }

        /// <summary>
        /// Returns the number of rows changed: 0 when no document has that collection and id.
        /// </summary>
        public Task<int> UpdateAsync(IDatabaseTransaction transaction, StoredDocument document, CancellationToken cancellationToken)
        {
            // The statement itself checks no concurrency tokens; SqlDocumentDatabase compares them
            // before calling this, in the same transaction.
            return transaction.UpdateScalarAsync(
                "update Documents set Key = @key, Json = @json, Timestamp = @timestamp, UpdatedUtcTime = @updatedUtcTime where Collection = @collection and Id = @id",
                ToParameters(document),
                cancellationToken);
        }

        /// <summary>
        /// Returns the collection's documents in the order they were inserted; with keys, only those
        /// whose Key is one of them.
        /// </summary>
        public async Task<StoredDocument[]> SelectAsync(IDatabaseTransaction transaction, string collection, string[] keys, CancellationToken cancellationToken)
        {
            var sql = selectColumns + " where Collection = @collection";
            var parameters = new[] { DbQueryParameter.Create("collection", collection) };
            if (keys != null)
            {
                // Each key gets its own numbered parameter. Example: keys ["a", "b"] add "and Key
                // in (@key0, @key1)". An empty array gives "in ()", which SQLite accepts and which
                // matches nothing.
                var keyParameters = keys.Select((key, i) => DbQueryParameter.Create("key" + i, key)).ToArray();
                sql += " and Key in (" + string.Join(", ", keyParameters.Select(p => "@" + p.Name)) + ")";
                parameters = parameters.Concat(keyParameters).ToArray();
            }

            // Documents declares no INTEGER PRIMARY KEY, so SQLite keeps an implicit rowid for
            // each row. An update leaves the rowid unchanged, so an updated document keeps its
            // place.
            var rows = await transaction.QueryAsync(sql + " order by rowid", parameters, cancellationToken).ConfigureAwait(false);
            return rows.Select(ToStoredDocument).ToArray();
        }

        /// <summary>
        /// Returns null when the collection has no document with that id.
        /// </summary>
        public async Task<StoredDocument> SelectByIdAsync(IDatabaseTransaction transaction, string collection, string id, CancellationToken cancellationToken)
        {
            var rows = await transaction.QueryAsync(
                    selectColumns + " where Collection = @collection and Id = @id",
                    new[]
                    {
                        DbQueryParameter.Create("collection", collection),
                        DbQueryParameter.Create("id", id)
                    },
                    cancellationToken)
                .ConfigureAwait(false);
            // Collection and Id form the primary key, so at most one row matches. SingleOrDefault
            // gives null when there is none.
            return rows.Select(ToStoredDocument).SingleOrDefault();
        }

        private static DbQueryParameter[] ToParameters(StoredDocument document)
        {
            // The "o" format lets parsing with RoundtripKind restore the same value and Kind, so
            // times from DateTime.UtcNow come back as UTC.
            return new[]
            {
                DbQueryParameter.Create("collection", document.Collection),
                DbQueryParameter.Create("id", document.Id),
                DbQueryParameter.Create("key", document.Key),
                DbQueryParameter.Create("json", document.Json),
                DbQueryParameter.Create("timestamp", document.Timestamp),
                DbQueryParameter.Create("updatedUtcTime", document.UpdatedUtcTime.ToString("o", CultureInfo.InvariantCulture))
            };
        }

        private static StoredDocument ToStoredDocument(object[] row)
        {
            return new StoredDocument
            {
                Collection = (string)row[0],
                Id = (string)row[1],
                Key = (string)row[2],
                Json = (string)row[3],
                Timestamp = (string)row[4],
                UpdatedUtcTime = DateTime.Parse((string)row[5], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)
            };
        }
    }
}
