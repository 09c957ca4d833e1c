/*
 * Runs SQL for one SQLite transaction. Every command is built on the provider's connection and
 * bound to this transaction, with parameter names given an @ prefix and null values sent as
 * DBNull. All methods run synchronously and return completed tasks. Cancellation is checked only
 * before work starts, or before each row in InsertAsync. Reads turn DBNull back into null. Dispose
 * ends only the transaction and never the connection, and without CommitAsync nothing is
 * committed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Mono.Data.Sqlite;
using Shared.Storage.Databases;

namespace Shared.Storage.Sqlite
{
    internal sealed class SqliteDatabaseTransaction : IDatabaseTransaction
    {
        private readonly SqliteConnection connection;
        private readonly SqliteTransaction transaction;

        public SqliteDatabaseTransaction(SqliteConnection connection, SqliteTransaction transaction)
        {
            this.connection = connection;
            this.transaction = transaction;
        }

        public Task InsertAsync(string table, DbRow[] rows, CancellationToken cancellationToken)
        {
            foreach (var row in rows)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Parameters are named by position. A row ("a", 5) gives "insert into T values
                // (@p0, @p1)", so the values must follow the table's column order.
                var parameters = row.Values.Select((value, i) => DbQueryParameter.Create("p" + i, value)).ToArray();
                var sql = "insert into " + table + " values (" + string.Join(", ", parameters.Select(p => "@" + p.Name)) + ")";
                // Each row runs as its own statement, and an empty array inserts nothing.
                using (var command = CreateCommand(sql, parameters))
                {
                    command.ExecuteNonQuery();
                }
            }

            return Task.CompletedTask;
        }

        public Task<int> UpdateScalarAsync(string sql, DbQueryParameter[] parameters, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            using (var command = CreateCommand(sql, parameters))
            using (var reader = command.ExecuteReader())
            {
                // A statement with no result columns, such as an insert or update, reports its
                // affected row count. SqliteSequence relies on this to get 0 for an unknown name.
                // A select instead returns the number of rows it read, e.g. 3.
                if (reader.FieldCount == 0)
                    return Task.FromResult(reader.RecordsAffected);

                var count = 0;
                while (reader.Read())
                    count++;
                return Task.FromResult(count);
            }
        }

        public Task<List<object[]>> QueryAsync(string sql, DbQueryParameter[] parameters, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var rows = new List<object[]>();
            using (var command = CreateCommand(sql, parameters))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // The array is sized per row from FieldCount and filled in column order by
                    // GetValues.
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    for (var i = 0; i < row.Length; i++)
                    {
                        if (row[i] is DBNull)
                            row[i] = null;
                    }

                    rows.Add(row);
                }
            }

            return Task.FromResult(rows);
        }

        public Task CommitAsync(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            transaction.Commit();
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            transaction.Dispose();
        }

        private SqliteCommand CreateCommand(string sql, DbQueryParameter[] parameters)
        {
            var command = new SqliteCommand(sql, connection, transaction);
            foreach (var parameter in parameters)
                command.Parameters.AddWithValue("@" + parameter.Name, parameter.Value ?? DBNull.Value);
            return command;
        }
    }
}
