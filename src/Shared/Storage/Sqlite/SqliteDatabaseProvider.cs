/*
 * Holds one SQLite connection and hands out transactions on it. The connection opens either at
 * once, in Configure, or lazily, on the first BeginTransactionAsync. Close disposes it and clears
 * the field, so a later transaction reopens it from the stored string. Every transaction uses the
 * same connection object.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Mono.Data.Sqlite;
using Shared.Storage.Databases;

namespace Shared.Storage.Sqlite
{
    /// <summary>
    /// One connection to one database; its transactions run one at a time on that connection.
    /// </summary>
    public class SqliteDatabaseProvider : ISqliteDatabaseProvider
    {
        private string connectionString;
        private SqliteConnection connection;

        public SqliteDatabaseProvider()
        {
        }

        /// <summary>
        /// Keeps the connection string without opening it; the first transaction opens it.
        /// </summary>
        internal SqliteDatabaseProvider(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public void Configure(string connectionString)
        {
            // Closing first keeps the old connection from staying open. The new one opens at once,
            // so a bad string throws here. The string is already stored by then, so a later
            // transaction retries the open.
            Close();
            this.connectionString = connectionString;
            connection = Open(connectionString);
        }

        public void Close()
        {
            if (connection == null)
                return;

            connection.Dispose();
            connection = null;
        }

        public Task<IDatabaseTransaction> BeginTransactionAsync(CancellationToken cancellationToken)
        {
            // A provider with no string, such as one made for a null path, cannot open anything.
            if (connectionString == null)
                throw new InvalidOperationException("The database is not configured.");

            if (connection == null)
                connection = Open(connectionString);

            // SqliteConnection.BeginTransaction runs synchronously, so the returned task is
            // already complete.
            return Task.FromResult<IDatabaseTransaction>(new SqliteDatabaseTransaction(connection, connection.BeginTransaction()));
        }

        private static SqliteConnection Open(string connectionString)
        {
            var connection = new SqliteConnection(connectionString);
            connection.Open();
            return connection;
        }
    }
}
